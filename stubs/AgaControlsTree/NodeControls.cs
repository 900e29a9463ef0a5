using System.ComponentModel;
using System.Drawing;

namespace Aga.Controls.Tree.NodeControls
{
    /// <summary>Shows one property (DataPropertyName) of each row's model object in a column.</summary>
    public abstract class NodeControl : Component
    {
        public string DataPropertyName { get; set; }
        public int LeftMargin { get; set; }
        public TreeColumn ParentColumn { get; set; }

        protected object GetValue(TreeNodeAdv node)
        {
            if (node.Tag == null || string.IsNullOrEmpty(DataPropertyName))
                return null;
            PropertyDescriptor property = TypeDescriptor.GetProperties(node.Tag)[DataPropertyName];
            return property == null ? null : property.GetValue(node.Tag);
        }

        /// <summary>Draws the value and gives the x where the next control starts.</summary>
        internal abstract int Draw(TreeNodeAdv node, Graphics graphics, Font font, Rectangle bounds);
    }

    public class NodeTextBox : NodeControl
    {
        public bool IncrementalSearchEnabled { get; set; }

        internal override int Draw(TreeNodeAdv node, Graphics graphics, Font font, Rectangle bounds)
        {
            string text = System.Convert.ToString(GetValue(node));
            graphics.DrawString(text, font, SystemBrushes.WindowText, bounds);
            return bounds.Left + (int)graphics.MeasureString(text, font).Width;
        }
    }

    public class NodeStateIcon : NodeControl
    {
        public ImageScaleMode ScaleMode { get; set; }

        internal override int Draw(TreeNodeAdv node, Graphics graphics, Font font, Rectangle bounds)
        {
            Image image = GetValue(node) as Image;
            if (image == null)
                return bounds.Left;
            graphics.DrawImage(image, bounds.Left, bounds.Top, bounds.Height, bounds.Height);
            return bounds.Left + bounds.Height;
        }
    }
}
