/*
 * Draws a small black triangle at the right of an adorned column header to show the sort
 * direction; the direction is fixed when the adorner is built, so showing a new direction takes a
 * new adorner.
 */
#region using directives

using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

#endregion

namespace com.CyviVia.ManagementSuite.SLM.Console.View
{
    public class SortAdorner : Adorner
    {
        private static readonly Geometry _AscGeometry = Geometry.Parse("M 0,0 L 10,0 L 5,5 Z");
        private static readonly Geometry _DescGeometry = Geometry.Parse("M 0,5 L 10,5 L 5,0 Z");

        public ListSortDirection Direction {get; private set;}

        public SortAdorner(UIElement element, ListSortDirection dir) : base(element) 
        {
            Direction = dir;
        }

        protected override void OnRender(DrawingContext drawingContext) 
        {
            base.OnRender(drawingContext);
            
            // Don't draw arrows unless our width is wide enough
            Size size = AdornedElement.RenderSize;
            if (size.Width < 20)
             return;
            
            // Moves the origin 15 units in from the right edge and centres the 5-unit-high shape
            // vertically; for a 100 by 25 header the triangle spans x 85 to 95 and y 10 to 15.
            drawingContext.PushTransform(new TranslateTransform(AdornedElement.RenderSize.Width - 15, (AdornedElement.RenderSize.Height - 5) / 2));
            
            // Descending draws the shape whose apex points down, and ascending draws the one
            // pointing up.
            drawingContext.DrawGeometry(Brushes.Black, null, Direction == ListSortDirection.Descending ? _AscGeometry : _DescGeometry);

            drawingContext.Pop();
        }
    }
}
