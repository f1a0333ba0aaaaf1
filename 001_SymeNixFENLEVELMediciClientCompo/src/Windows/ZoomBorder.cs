using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Windows
{
    /// <summary>
    /// Bordo che ingrandisce il suo contenuto con la rotella, lo sposta trascinandolo e lo riporta alla misura
    /// iniziale con il tasto destro.
    /// </summary>
    public class ZoomBorder : Border
    {
        private readonly ScaleTransform scale = new ScaleTransform();
        private readonly TranslateTransform translate = new TranslateTransform();
        private Point start;
        private Point origin;

        public override UIElement Child
        {
            get { return base.Child; }
            set
            {
                if (value != null)
                {
                    value.RenderTransform = new TransformGroup { Children = { scale, translate } };
                    value.RenderTransformOrigin = new Point(0, 0);
                }
                base.Child = value;
            }
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            if (Child == null) return;
            double zoom = e.Delta > 0 ? 0.2 : -0.2;
            if (zoom < 0 && scale.ScaleX < 0.4) return;
            Point position = e.GetPosition(Child);
            double absoluteX = position.X * scale.ScaleX + translate.X;
            double absoluteY = position.Y * scale.ScaleY + translate.Y;
            scale.ScaleX += zoom;
            scale.ScaleY += zoom;
            translate.X = absoluteX - position.X * scale.ScaleX;
            translate.Y = absoluteY - position.Y * scale.ScaleY;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (Child == null) return;
            start = e.GetPosition(this);
            origin = new Point(translate.X, translate.Y);
            Cursor = Cursors.Hand;
            Child.CaptureMouse();
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            Child?.ReleaseMouseCapture();
            Cursor = Cursors.Arrow;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (Child == null || !Child.IsMouseCaptured) return;
            Vector moved = start - e.GetPosition(this);
            translate.X = origin.X - moved.X;
            translate.Y = origin.Y - moved.Y;
        }

        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonDown(e);
            scale.ScaleX = scale.ScaleY = 1;
            translate.X = translate.Y = 0;
        }
    }
}
