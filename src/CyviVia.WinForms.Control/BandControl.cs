/*
 * A band of a rebar (cool bar): the layout settings of one row of a tool window's tool bar area.
 * WinForms has no rebar; the band keeps its settings and holds the control put on it.
 */
using System.ComponentModel;

namespace CyviVia.ManagementSuite.Win32Api.CoolBar
{
    public class BandControl : Component
    {
        public bool AllowVertical { get; set; }
        public int Header { get; set; }
        public int IdealWidth { get; set; }
        public int Integral { get; set; }
        public int MaxHeight { get; set; }
        public bool NewRow { get; set; }
    }
}
