/*
 * A TreeView that hands window messages to the base processing only when the message is for this
 * control's own window handle. It drops other messages, and any exception raised while handling
 * one, without notice.
 */
using System.Windows.Forms;

namespace _DiscDll
{
    //From http://support.microsoft.com/kb/323684?wa=wsignin1.0
    public class UDDTreeview : TreeView
    {
        public UDDTreeview() : base()
        {
        }

        /// <summary>
        /// Returns true only when the message handle equals this control's handle. If the
        /// comparison throws, the message counts as foreign and false is returned.
        /// </summary>
        private bool isValidateMs(Message m)
        {
            try
            {
                long HWNd = m.HWnd.ToInt64();
                if (m.HWnd != this.Handle)
                    return false;
                else
                    return true;
            }
            catch
            {
            }
            return false;
        }

        protected override void DefWndProc(ref Message m)
        {
            try
            {
                if (! isValidateMs(m))
                    return;
                base.DefWndProc(ref m);
            }
            catch
            {
            }
        }

        protected override void WndProc(ref Message m)
        {
            try
            {
                if (!isValidateMs(m))
                    return;
                base.WndProc(ref m);
            }
            catch
            {
            }
        }
    }
}
