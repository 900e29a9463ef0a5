// Stand-in (see WinFormsControls.csproj): an animation the page opens while it works and stops after.
using System.Windows.Forms;

namespace CyviVia.WinForms.Control.AnimationControlLib
{
    public class AnimationControl : UserControl
    {
        private readonly ProgressBar _bar = new ProgressBar();

        public AnimationControl()
        {
            _bar.Dock = DockStyle.Fill;
            _bar.Style = ProgressBarStyle.Continuous;
            Controls.Add(_bar);
        }

        public bool AutoCenter { get; set; }
        public bool AutoPlay { get; set; }
        public bool Transparent { get; set; }
        public bool IsOpen { get; private set; }

        /// <summary>Opens the animation with that resource number; AutoPlay starts it.</summary>
        public void Open(int resourceId)
        {
            IsOpen = true;
            if (AutoPlay)
                _bar.Style = ProgressBarStyle.Marquee;
        }

        public void Close()
        {
            Stop();
            IsOpen = false;
        }

        /// <summary>Shows one frame (-1: the last).</summary>
        public void Goto(int frame)
        {
            _bar.Style = ProgressBarStyle.Continuous;
            _bar.Value = frame < 0 ? _bar.Maximum : _bar.Minimum;
        }

        public void Stop()
        {
            _bar.Style = ProgressBarStyle.Continuous;
        }
    }
}
