// Stand-in for the Arc shape of the Expression drawing library (xmlns prefix ed:), which is not
// served here. It draws a ring segment from StartAngle to EndAngle, measured clockwise from twelve
// o'clock, ArcThickness wide, inside the shape's own size.
using System;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/drawing", "Microsoft.Expression.Shapes")]

namespace Microsoft.Expression.Shapes
{
    /// <summary>
    /// How ArcThickness is read: Pixel is a width in device-independent pixels, Percent a share of
    /// the radius (0 to 1).
    /// </summary>
    public enum UnitType
    {
        Pixel,
        Percent
    }

    /// <summary>
    /// A ring segment drawn clockwise from StartAngle to EndAngle, in degrees, 0 at the top.
    /// </summary>
    public class Arc : Shape
    {
        public static readonly DependencyProperty StartAngleProperty = DependencyProperty.Register(
            "StartAngle", typeof(double), typeof(Arc),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty EndAngleProperty = DependencyProperty.Register(
            "EndAngle", typeof(double), typeof(Arc),
            new FrameworkPropertyMetadata(90.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty ArcThicknessProperty = DependencyProperty.Register(
            "ArcThickness", typeof(double), typeof(Arc),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty ArcThicknessUnitProperty = DependencyProperty.Register(
            "ArcThicknessUnit", typeof(UnitType), typeof(Arc),
            new FrameworkPropertyMetadata(UnitType.Pixel, FrameworkPropertyMetadataOptions.AffectsRender));

        public double StartAngle
        {
            get { return (double)GetValue(StartAngleProperty); }
            set { SetValue(StartAngleProperty, value); }
        }

        public double EndAngle
        {
            get { return (double)GetValue(EndAngleProperty); }
            set { SetValue(EndAngleProperty, value); }
        }

        public double ArcThickness
        {
            get { return (double)GetValue(ArcThicknessProperty); }
            set { SetValue(ArcThicknessProperty, value); }
        }

        public UnitType ArcThicknessUnit
        {
            get { return (UnitType)GetValue(ArcThicknessUnitProperty); }
            set { SetValue(ArcThicknessUnitProperty, value); }
        }

        protected override Geometry DefiningGeometry
        {
            get
            {
                double width = double.IsNaN(Width) ? ActualWidth : Width;
                double height = double.IsNaN(Height) ? ActualHeight : Height;
                double outer = Math.Min(width, height) / 2;
                if (outer <= 0)
                {
                    return Geometry.Empty;
                }
                double thickness = ArcThicknessUnit == UnitType.Percent ? ArcThickness * outer : ArcThickness;
                double inner = Math.Max(0, outer - thickness);
                double sweep = Math.Max(-360, Math.Min(360, EndAngle - StartAngle));
                Point centre = new Point(width / 2, height / 2);
                if (Math.Abs(sweep) >= 360)
                {
                    // A full turn cannot be drawn with one arc segment: draw two rings instead.
                    return new CombinedGeometry(GeometryCombineMode.Exclude,
                        new EllipseGeometry(centre, outer, outer),
                        new EllipseGeometry(centre, inner, inner));
                }
                if (sweep == 0)
                {
                    return Geometry.Empty;
                }
                double end = StartAngle + sweep;
                bool large = Math.Abs(sweep) > 180;
                SweepDirection forward = sweep > 0 ? SweepDirection.Clockwise : SweepDirection.Counterclockwise;
                SweepDirection back = sweep > 0 ? SweepDirection.Counterclockwise : SweepDirection.Clockwise;
                StreamGeometry geometry = new StreamGeometry();
                using (StreamGeometryContext context = geometry.Open())
                {
                    context.BeginFigure(PointAt(centre, outer, StartAngle), true, true);
                    context.ArcTo(PointAt(centre, outer, end), new Size(outer, outer), 0, large, forward, true, false);
                    context.LineTo(PointAt(centre, inner, end), true, false);
                    context.ArcTo(PointAt(centre, inner, StartAngle), new Size(inner, inner), 0, large, back, true, false);
                }
                geometry.Freeze();
                return geometry;
            }
        }

        private static Point PointAt(Point centre, double radius, double angle)
        {
            double radians = angle * Math.PI / 180;
            return new Point(centre.X + radius * Math.Sin(radians), centre.Y - radius * Math.Cos(radians));
        }
    }
}
