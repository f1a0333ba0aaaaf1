using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.WindowEx
{
    /// <summary>
    /// Bordi e angoli trascinabili che ridimensionano una finestra senza cornice di sistema.
    /// </summary>
    public class WindowResizingAdorner : Adorner
    {
        private const double Grip = 6;
        private readonly Window window;
        private readonly VisualCollection visuals;
        private readonly Thumb top, bottom, left, right, topLeft, topRight, bottomLeft, bottomRight;

        public WindowResizingAdorner(UIElement adornedElement, Window window) : base(adornedElement)
        {
            this.window = window;
            visuals = new VisualCollection(this);
            top = Create(Cursors.SizeNS, (dx, dy) => Resize(0, dy, 0, -dy));
            bottom = Create(Cursors.SizeNS, (dx, dy) => Resize(0, 0, 0, dy));
            left = Create(Cursors.SizeWE, (dx, dy) => Resize(dx, 0, -dx, 0));
            right = Create(Cursors.SizeWE, (dx, dy) => Resize(0, 0, dx, 0));
            topLeft = Create(Cursors.SizeNWSE, (dx, dy) => Resize(dx, dy, -dx, -dy));
            topRight = Create(Cursors.SizeNESW, (dx, dy) => Resize(0, dy, dx, -dy));
            bottomLeft = Create(Cursors.SizeNESW, (dx, dy) => Resize(dx, 0, -dx, dy));
            bottomRight = Create(Cursors.SizeNWSE, (dx, dy) => Resize(0, 0, dx, dy));
        }

        private Thumb Create(Cursor cursor, Action<double, double> drag)
        {
            var thumb = new Thumb { Cursor = cursor, Opacity = 0, Background = Brushes.Transparent };
            thumb.DragDelta += (s, e) => drag(e.HorizontalChange, e.VerticalChange);
            visuals.Add(thumb);
            return thumb;
        }

        private void Resize(double moveX, double moveY, double growX, double growY)
        {
            if (window.ResizeMode == ResizeMode.NoResize) return;
            double width = Math.Max(window.MinWidth, window.ActualWidth + growX);
            double height = Math.Max(window.MinHeight, window.ActualHeight + growY);
            if (moveX != 0 && width != window.ActualWidth) window.Left += moveX;
            if (moveY != 0 && height != window.ActualHeight) window.Top += moveY;
            window.Width = width;
            window.Height = height;
        }

        protected override int VisualChildrenCount => visuals.Count;

        protected override Visual GetVisualChild(int index) => visuals[index];

        protected override Size ArrangeOverride(Size finalSize)
        {
            double w = AdornedElement.RenderSize.Width, h = AdornedElement.RenderSize.Height;
            top.Arrange(new Rect(Grip, 0, Math.Max(0, w - 2 * Grip), Grip));
            bottom.Arrange(new Rect(Grip, h - Grip, Math.Max(0, w - 2 * Grip), Grip));
            left.Arrange(new Rect(0, Grip, Grip, Math.Max(0, h - 2 * Grip)));
            right.Arrange(new Rect(w - Grip, Grip, Grip, Math.Max(0, h - 2 * Grip)));
            topLeft.Arrange(new Rect(0, 0, Grip, Grip));
            topRight.Arrange(new Rect(w - Grip, 0, Grip, Grip));
            bottomLeft.Arrange(new Rect(0, h - Grip, Grip, Grip));
            bottomRight.Arrange(new Rect(w - Grip, h - Grip, Grip, Grip));
            return finalSize;
        }
    }
}
