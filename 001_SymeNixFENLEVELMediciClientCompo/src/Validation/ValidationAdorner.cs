/*
 * Adorner for a failed element that draws the system error icon at the element's right edge,
 * centred vertically. It carries the error content as its ToolTip, so hovering over it shows the
 * message.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Drawing;
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.MessageBox;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Validation
{
    public class ValidationAdorner : Adorner
    {
        public ValidationAdorner(UIElement adornedElement, object toolTip)
            : base(adornedElement)
        {
            this.ToolTip = toolTip;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // For a 200x30 element, the 22-pixel icon is placed at x=178 and y=15-11=4, flush with
            // the right edge.
            var adornedElementRect = new Rect(AdornedElement.RenderSize);
            int iconSize = 22;
            ImageSource erroricon = IconUtilities.ToImageSource(SystemIcons.Error);
            drawingContext.DrawImage(erroricon,
                new Rect(adornedElementRect.Width - iconSize,
                    adornedElementRect.Height / 2.0 - iconSize / 2, iconSize, iconSize));
        }
    }
}
