using DotSpatial.Controls;
using System.Windows.Forms;

namespace RenteTix.DotSpatialX
{
    /// <summary>
    /// Legend whose double-click does nothing.
    /// </summary>
    internal class LegendX: Legend
    {
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            // Let the legend do nothing on mouse double click
        }
        
    }
}
