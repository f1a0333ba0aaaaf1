/*
 * Lays out children in columns. Measuring stacks children top to bottom and starts a new column
 * when the available height would be exceeded. Arranging uses columns as wide as the widest child
 * and fills each column row by row before moving right. The two passes keep separate counters;
 * arrange depends only on the DesiredSize values that measure left on each child.
 */
using System.Windows;
using System.Windows.Media.Effects;
using System.Windows.Controls;
using System.Linq;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Common
{
    public class TilePanel : Panel
    {
        protected override Size ArrangeOverride(Size finalSize)
        {            
            double offsetX = 0.0;
            double offsetY = 0.0;
            double maxHeight = 0.0;
            int lineNumber=0;
            // Returning early also keeps Max from throwing on an empty sequence.
            if (this.Children.Count == 0) return finalSize;
            // Every column gets this width, so with a widest child of 100 the columns start at x =
            // 0, 100, 200.
            var maxWidth = this.Children.Cast<UIElement>().Select(c => c.DesiredSize.Width).Max();
            foreach (UIElement child in this.Children)
            {                                
                maxHeight = System.Math.Max(maxHeight, child.DesiredSize.Height);
                // A child that would cross the current column's right edge drops to a new row at
                // that column's left edge; in a 100-wide column, widths 40 and 40 share a row,
                // while 40 and 70 do not.
                if (offsetX + child.DesiredSize.Width > maxWidth * (lineNumber + 1))
                {
                    offsetY += maxHeight;   
                    offsetX = maxWidth * lineNumber;
                    maxHeight = child.DesiredSize.Height;
                }
                // If the child would overflow the panel's height, it moves to the top of the next
                // column.
                if (offsetY + maxHeight > finalSize.Height)
                {
                    lineNumber += 1;
                    offsetX = maxWidth * lineNumber;
                    offsetY = 0.0;
                }
                child.Arrange(new Rect(offsetX, offsetY, child.DesiredSize.Width, child.DesiredSize.Height));
                offsetX += child.DesiredSize.Width;
            }
            return finalSize;
        }  
               
        protected override Size MeasureOverride(Size availableSize)
        {
            double lineHeight = 0;
            double offsetY = 0.0;
            double maxWidth = 0.0;
            
            foreach (UIElement child in this.Children)
            {
                child.Measure(availableSize);                
                if (lineHeight + child.DesiredSize.Height > availableSize.Height)
                {                
                    // Here offsetY sums column widths rather than heights: each finished column
                    // adds the width of its widest child.
                    offsetY+=maxWidth;
                    lineHeight = 0.0;
                    maxWidth = 0.0;
                }
                lineHeight += child.DesiredSize.Height;
                if (child.DesiredSize.Width > maxWidth)
                    maxWidth = child.DesiredSize.Width;              
            }
            offsetY += maxWidth;
            Size desiredSize = new Size();
            // With unlimited room the result is the summed column widths and the last column's
            // height; otherwise the panel claims all available space. Example: with a height limit
            // of 100, children of 50x60 and 80x60 fall into two columns, giving a width of 130.
            desiredSize.Width = double.IsPositiveInfinity(availableSize.Width) ? offsetY :
                                availableSize.Width;                                                       
            desiredSize.Height = double.IsPositiveInfinity(availableSize.Height) ? lineHeight :
                                availableSize.Height;          
            return desiredSize;        
        }        
    }
}
