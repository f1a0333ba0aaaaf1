/*
 * A ContentControl with its own default style key and a boolean IsDragging dependency property
 * that defaults to false.
 */
namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.CustomControls
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Gestisce un contenuto draggable
    /// </summary>
    public class DraggableContent : ContentControl
    {
        public static readonly DependencyProperty IsDraggingProperty =
            DependencyProperty.Register("IsDragging", typeof(bool), typeof(DraggableContent), new PropertyMetadata((PropertyChangedCallback)null));

        public bool IsDragging
        {
            get { return (bool)GetValue(IsDraggingProperty); }
            set { SetValue(IsDraggingProperty, value); }
        }

        /// <summary>
        /// Makes the control use the default style keyed by DraggableContent instead of the
        /// ContentControl style.
        /// </summary>
        static DraggableContent()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(DraggableContent), new FrameworkPropertyMetadata(typeof(DraggableContent)));
        }
    }
}
