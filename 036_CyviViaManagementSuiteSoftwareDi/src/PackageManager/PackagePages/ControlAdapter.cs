/*
 * Wraps a Windows Forms control behind IControl, so callers can enable or disable it without
 * depending on the control type.
 */
namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.PackageManager.PackagePages
{
    public interface IControl
    {
        bool Enabled { get; set; }
    }

    public class ControlAdapter : IControl
    {
        private readonly System.Windows.Forms.Control _control;

        /// <summary>
        /// Protected, so instances come from GetInstance or from a subclass such as
        /// ShortcutListViewAdapter.
        /// </summary>
        protected ControlAdapter(System.Windows.Forms.Control control)
        {
            _control = control;
        }

        public bool Enabled
        {
            get
            {
                return _control.Enabled;
            }

            set
            {
                _control.Enabled = value;
            }
        }

        public static ControlAdapter GetInstance(System.Windows.Forms.Control control)
        {
            return new ControlAdapter(control);
        }
    }
}
