/*
 * Declares the handler signature for events that report a changed map function.
 */
namespace RenteTix.DotSpatialX
{
    public delegate void MapFunctionChanged(object sender, MapFunctionChangedArgs args);
}
