/*
 * The share of the network bandwidth a transfer may use, in percent (1 to 100), as a slider that
 * fills the panel it is put on.
 */
using System.Windows.Forms;

namespace CyviVia.WinForms.Control.BandwidthUsageControlLib
{
    public class BandwidthSlider : TrackBar
    {
        public BandwidthSlider()
        {
            Minimum = 1;
            Maximum = 100;
            TickFrequency = 10;
            LargeChange = 10;
            Dock = DockStyle.Fill;
        }
    }
}
