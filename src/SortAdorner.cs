using System.ComponentModel;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace DalvoVel
{
    /// <summary>
    /// Draws the sort arrow at the right of a column header: a triangle pointing up for
    /// ascending and down for descending.
    /// </summary>
    public class SortAdorner : Adorner
    {
        private static Geometry ascGeometry = Geometry.Parse("M 0 4 L 3.5 0 L 7 4 Z");
        private static Geometry descGeometry = Geometry.Parse("M 0 0 L 3.5 4 L 7 0 Z");

        public ListSortDirection Direction { get; private set; }

        public SortAdorner(UIElement element, ListSortDirection dir)
            : base(element)
        {
            this.Direction = dir;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            // A header narrower than the arrow and its margin gets no arrow.
            if (AdornedElement.RenderSize.Width < 20)
                return;

            drawingContext.PushTransform(new TranslateTransform(AdornedElement.RenderSize.Width - 15, (AdornedElement.RenderSize.Height - 5) / 2));
            drawingContext.DrawGeometry(Brushes.Black, null, Direction == ListSortDirection.Ascending ? ascGeometry : descGeometry);
            drawingContext.Pop();
        }
    }
}
