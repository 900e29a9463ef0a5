/*
 * Turns a button into a split button by painting a downward arrow on its right edge. At layout,
 * Split draws the arrow bitmap and the menu is filled from ButtonOptions. A click landing over the
 * arrow's width opens that menu below the button instead of raising Click, so the bitmap must
 * exist before any click.
 */
using System;
using System.Windows.Forms;
using System.Drawing;


namespace MobilitySplitButton
{
    public class LDSplitButton : Button
    {
        public ContextMenuStrip PayloadCreators = new ContextMenuStrip();

        private Bitmap BMPSplit;

        /// <summary>
        /// Starts as ten unset slots; set the property before layout, since InitLayout adds every
        /// element.
        /// </summary>
        private string[] _options = new string[10];
        public string[] ButtonOptions
        {
            get { return _options; }
            set { _options = value; }
        }

        public LDSplitButton()
        {

        }

        protected override void InitLayout()
        {
            base.InitLayout();
            Split();

            // Items are appended on each InitLayout call without clearing earlier ones.
            for (int i = 0; i < ButtonOptions.LongLength; i++)
            {
                PayloadCreators.Items.Add(ButtonOptions[i]);
            }

        }
        protected override void OnClick(EventArgs e)
        {
            if (IsSplitPart())
            {
                PayloadCreators.Show(this, new Point(0, this.Height));
                return;
            }
            base.OnClick(e);
        }
        private bool IsSplitPart()
        {
            Point point = PointToClient(Control.MousePosition);
            int x = point.X;
            int y = PointToClient(Control.MousePosition).Y;
            // The hit zone is the bitmap's 30 columns: with Width 100, x must be 71 to 99.
            return x > this.Width - this.BMPSplit.Width && x < this.Width && y > 0 && y < this.Height;
        }

        private void Split()
        {
            BMPSplit = new Bitmap(30, this.Height);
            Graphics graphic = Graphics.FromImage(BMPSplit);
            graphic.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;

            // With Height 40 the arrow spans x 10–20, y 15–20, and the separator covers y 10–30.
            graphic.FillPolygon(new SolidBrush(Color.Black), new Point[]{
                new Point(20, BMPSplit.Height / 2-5), 
                new Point(10, BMPSplit.Height / 2-5), 
                new Point(15, BMPSplit.Height / 2)});
            graphic.DrawLine(new Pen(Color.Silver), new Point(0, BMPSplit.Height / 4), new Point(0, BMPSplit.Height - BMPSplit.Height / 4));
           
            this.ImageAlign = ContentAlignment.MiddleRight;
            this.TextImageRelation = TextImageRelation.TextBeforeImage;
            this.Image = BMPSplit;
        }
    }
}
