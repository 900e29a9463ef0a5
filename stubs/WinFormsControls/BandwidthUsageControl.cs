// Stand-in (see WinFormsControls.csproj): the bandwidth a delivery method may use, in percent.
using System.Windows.Forms;

namespace CyviVia.WinForms.Control.BandwidthUsageControlLib
{
    public class BandwidthUsageControl : UserControl
    {
        private readonly NumericUpDown _lan = new NumericUpDown { Minimum = 1, Maximum = 100, Value = 100 };
        private readonly NumericUpDown _wan = new NumericUpDown { Minimum = 1, Maximum = 100, Value = 100 };
        private readonly CheckBox _peerOnly = new CheckBox { Text = "Only download from peers", AutoSize = true };

        public BandwidthUsageControl()
        {
            Label lan = new Label { Text = "LAN bandwidth (%)", Left = 8, Top = 11, Width = 150 };
            Label wan = new Label { Text = "WAN bandwidth (%)", Left = 8, Top = 41, Width = 150 };
            _lan.SetBounds(163, 8, 60, 20);
            _wan.SetBounds(163, 38, 60, 20);
            _peerOnly.Location = new System.Drawing.Point(8, 68);
            Controls.AddRange(new System.Windows.Forms.Control[] { lan, _lan, wan, _wan, _peerOnly });
            Size = new System.Drawing.Size(310, 100);
        }

        public int BandwidthLAN
        {
            get { return (int)_lan.Value; }
            set { _lan.Value = System.Math.Max(_lan.Minimum, System.Math.Min(_lan.Maximum, value)); }
        }

        public int BandwidthWAN
        {
            get { return (int)_wan.Value; }
            set { _wan.Value = System.Math.Max(_wan.Minimum, System.Math.Min(_wan.Maximum, value)); }
        }

        public bool DownloadFromPeerOnly
        {
            get { return _peerOnly.Checked; }
            set { _peerOnly.Checked = value; }
        }

        /// <summary>Whether the peer-only choice is offered.</summary>
        public bool EnabledPeerDownloadOnly
        {
            get { return _peerOnly.Enabled; }
            set { _peerOnly.Enabled = value; }
        }
    }
}
