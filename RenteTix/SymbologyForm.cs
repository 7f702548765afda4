/*
 * Shows one layer's symbology editor in a fixed-size dialog; the caller reads SymbologyControl
 * after OK to pick up the edited symbology.
 */
using System.Drawing;
using System.Windows.Forms;
using RenteTix.DotSpatialX.Symbology.UI;

namespace RenteTix
{
    /// <summary>
    /// Hosts EtSymbologyControl for one layer, with OK and Cancel.
    /// </summary>
    internal class SymbologyForm : Form
    {
        public EtSymbologyControl SymbologyControl { get; private set; }

        public SymbologyForm(Workplace.Layer layer)
        {
            SymbologyControl = new EtSymbologyControl() { Dock = DockStyle.Fill };
            var ok = new Button() { Name = "btnOK", Text = "OK", DialogResult = DialogResult.OK, Location = new Point(380, 8) };
            var cancel = new Button() { Name = "btnCancel", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(470, 8) };
            var buttons = new Panel() { Dock = DockStyle.Bottom, Height = 40 };
            buttons.Controls.Add(ok);
            buttons.Controls.Add(cancel);

            // The fill control is added before the button panel, so the panel docks first and
            // takes the bottom 40 pixels, and the editor fills the rest.
            Controls.Add(SymbologyControl);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
            ClientSize = new Size(566, 636);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Symbology - " + layer.LayerName;

            // The control is bound to the layer only after the layout has been built.
            SymbologyControl.Initialize(layer);
        }
    }
}
