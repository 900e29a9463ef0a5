using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using MobilitySplitButton;
using Xunit;

namespace Tests.MobilitySplitButtonPart
{
    /// <summary>Needs an X display (xvfb-run); the pointer is moved with Cursor.Position before each click.</summary>
    public class LDSplitButtonTests
    {
        static void OnShownButton(System.Action<LDSplitButton> body)
        {
            using (Form form = new Form { StartPosition = FormStartPosition.Manual, Location = new Point(20, 20), Size = new Size(300, 200) })
            {
                LDSplitButton button = new LDSplitButton { ButtonOptions = new[] { "Email", "Wi-Fi" }, Size = new Size(100, 40), Location = new Point(10, 10) };
                form.Controls.Add(button);
                form.Show();
                Application.DoEvents();
                body(button);
                button.PayloadCreators.Close();
            }
        }

        [Fact]
        public void ClickOnTheArrowOpensTheOptionsMenuInsteadOfClick()
        {
            OnShownButton(button =>
            {
                int clicks = 0;
                button.Click += (s, e) => clicks++;
                Cursor.Position = button.PointToScreen(new Point(button.Width - 10, button.Height / 2));
                button.PerformClick();
                Assert.True(button.PayloadCreators.Visible);
                Assert.Equal(0, clicks);
                Assert.Equal(new[] { "Email", "Wi-Fi" }, button.PayloadCreators.Items.Cast<ToolStripItem>().Select(i => i.Text));
            });
        }

        [Fact]
        public void ClickLeftOfTheArrowIsAPlainClick()
        {
            OnShownButton(button =>
            {
                int clicks = 0;
                button.Click += (s, e) => clicks++;
                Cursor.Position = button.PointToScreen(new Point(button.Width - 31, button.Height / 2));
                button.PerformClick();
                Assert.False(button.PayloadCreators.Visible);
                Assert.Equal(1, clicks);
            });
        }
    }
}
