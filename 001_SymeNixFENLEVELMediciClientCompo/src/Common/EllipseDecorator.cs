/*
 * Border that draws its background and outline as an ellipse filling its arranged size. It places
 * its child in the largest axis-aligned rectangle that fits inside that ellipse.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Common
{
    public class EllipseDecorator : Border
    {
        protected override void OnRender(DrawingContext drawingContext)
        {
            double width = this.ActualWidth;
            double height = this.ActualHeight;
            double rx = width / 2;
            double ry = height / 2;
            Point center = new Point(rx, ry);
            double thickness = this.BorderThickness.Left; // assumes that thickness is the same all around

            //Define ellipse
            EllipseGeometry eg = new EllipseGeometry(center, rx, ry);

            // clip to the ellipse
            drawingContext.PushClip(eg);

            // Draw the ellipse
            drawingContext.DrawGeometry(this.Background, new Pen(this.BorderBrush, thickness), eg);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            double halfWidth = finalSize.Width / 2.0;
            double halfHeight = finalSize.Height / 2.0;

            const double pi = 3.1415926;
            // Cos 45° and sin 45° are both about 0.7071. For a 200 by 100 border, the child gets a
            // centred rectangle of about 141.4 by 70.7, whose corners touch the ellipse.
            double offsetX = halfWidth * Math.Cos(45.0 * pi / 180.0);
            double offsetY = halfHeight * Math.Sin(45.0 * pi / 180.0);
            Rect rect = new Rect(new Point(halfWidth - offsetX, halfHeight - offsetY),
                                 new Point(halfWidth + offsetX, halfHeight + offsetY));

            if (this.Child != null)
            {
                this.Child.Arrange(rect);
            }
            return finalSize;
        }
    }
}
