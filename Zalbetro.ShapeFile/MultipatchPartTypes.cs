/*
 * Names the kinds of part a multipatch can hold, with integer codes 0 to 5.
 */
namespace Zalbetro.ShapeFile{
	public enum MultipatchPartTypes:int{
		TriangleStrip = 0,
		TriangleFan = 1,
		OuterRing = 2,
		InnerRing = 3,
		FirstRing = 4,
		Ring = 5
	}
}
