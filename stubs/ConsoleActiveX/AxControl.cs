using System.ComponentModel;
using System.Windows.Forms;

namespace ConsoleActiveX
{
    /// <summary>
    /// What the generated AxHost wrappers give their forms: the persisted OcxState, designer
    /// initialisation and the keyboard pre-translation call. The control shows its name (its caption).
    /// </summary>
    public class AxControl : UserControl, ISupportInitialize
    {
        protected readonly Label caption = new Label();

        public AxControl(string text)
        {
            caption.Text = text;
            caption.Dock = DockStyle.Fill;
            caption.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            Controls.Add(caption);
        }

        /// <summary>ActiveX wrappers take the right-to-left setting as a flag.</summary>
        public new bool RightToLeft
        {
            get { return base.RightToLeft == System.Windows.Forms.RightToLeft.Yes; }
            set { base.RightToLeft = value ? System.Windows.Forms.RightToLeft.Yes : System.Windows.Forms.RightToLeft.No; }
        }

        /// <summary>The persisted control state the designer stores; nothing here reads it.</summary>
        public AxHost.State OcxState { get; set; }

        /// <summary>The last message offered by the host window (handle, message, wParam, lParam).</summary>
        public uint[] LastMessage { get; private set; }

        /// <summary>Shown under the control's name, for the state the host hands in.</summary>
        public string Status
        {
            get { return caption.Text; }
            protected set { caption.Text = value; }
        }

        public void BeginInit() { }

        public void EndInit() { }

        /// <summary>Records the message; the stand-in consumes none, so it answers 0.</summary>
        public int AxPreTranslateMessage(uint hwnd, uint msg, uint wParam, uint lParam)
        {
            LastMessage = new uint[] { hwnd, msg, wParam, lParam };
            return 0;
        }
    }
}
