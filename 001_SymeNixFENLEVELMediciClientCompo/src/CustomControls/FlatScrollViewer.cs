/*
 * Extends ScrollViewer with its own default style, a vertical scrollbar that appears only when
 * content overflows, no horizontal scrolling, and scrollbars that fade with the pointer.
 * OnApplyTemplate caches the two template scrollbar parts. The mouse handlers wired in the
 * constructor then call FadeIn on enter and FadeOut on leave with the shared FadeDuration. If the
 * template is not yet applied, or a part is missing or is not a ScrollBar, that field stays null
 * and the handlers skip it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Common;
using System.Windows.Input;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.CustomControls
{
    public class FlatScrollViewer : ScrollViewer
    {
        #region Initilization

        static FlatScrollViewer()
        {
            // Without this override the control would use ScrollViewer's default style, not a
            // style keyed to FlatScrollViewer.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(FlatScrollViewer),
                new FrameworkPropertyMetadata(typeof(FlatScrollViewer)));
        }

        public FlatScrollViewer()
        {
            MouseEnter += FlatScrollViewer_MouseEnter;
            MouseLeave += FlatScrollViewer_MouseLeave;
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
        }

        void FlatScrollViewer_MouseLeave(object sender, MouseEventArgs e)
        {
            if (verticalScrollBar != null)
            {
                verticalScrollBar.FadeOut(Instances.Instance.FadeDuration);
            }
            if (horizontalScrollBar != null)
            {
                horizontalScrollBar.FadeOut(Instances.Instance.FadeDuration);
            }
        }

        void FlatScrollViewer_MouseEnter(object sender, MouseEventArgs e)
        {
            // Only bars the layout currently shows are faded in, so a bar hidden by Auto
            // visibility stays hidden.
            if (verticalScrollBar != null && ComputedVerticalScrollBarVisibility == Visibility.Visible)
            {
                verticalScrollBar.FadeIn(Instances.Instance.FadeDuration);
            }
            if (horizontalScrollBar != null && ComputedHorizontalScrollBarVisibility == Visibility.Visible)
            {
                horizontalScrollBar.FadeIn(Instances.Instance.FadeDuration);
            }
        }

        #endregion

        ScrollBar verticalScrollBar;
        ScrollBar horizontalScrollBar;
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            verticalScrollBar = GetTemplateChild("PART_VerticalScrollBar") as ScrollBar;
            horizontalScrollBar = GetTemplateChild("PART_HorizontalScrollBar") as ScrollBar;
        }
    }
}
