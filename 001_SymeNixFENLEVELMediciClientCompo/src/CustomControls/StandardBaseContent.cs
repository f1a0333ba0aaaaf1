/*
 * Content control that carries a title string and two visibility switches, ShowTitle and
 * ShowFrame, as dependency properties that a template can bind to. The class draws nothing itself
 * and relies on the default style keyed to its type.
 */
using System.Windows;
using System.Windows.Controls;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.CustomControls
{
    public class StandardBaseContent : ContentControl
    {
        /// <summary>
        /// Registered with an empty-string default rather than null, so template bindings to Title
        /// get an empty string when it is never set.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title",
                                                                                typeof(string),
                                                                                typeof(StandardBaseContent),
                                                                                new PropertyMetadata(string.Empty));

        /// <summary>
        /// CLR wrapper over the dependency property. Bindings and styles call GetValue/SetValue
        /// directly and bypass it, so logic added here would not run for them.
        /// </summary>
        public string Title
        {
            get { return (string)this.GetValue(TitleProperty); }
            set { this.SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// Defaults to true. The class only stores the flag, so any hiding of the title has to come
        /// from the control template.
        /// </summary>
        public static readonly DependencyProperty ShowTitleProperty = DependencyProperty.Register("ShowTitle",
                                                                                typeof(bool),
                                                                                typeof(StandardBaseContent),
                                                                                new PropertyMetadata(true));
        
        public bool ShowTitle
        {
            get { return (bool)this.GetValue(ShowTitleProperty); }
            set { this.SetValue(ShowTitleProperty, value); }
        }
        /// <summary>
        /// Same pattern as ShowTitle: true by default, and read only by whatever template the
        /// default style supplies.
        /// </summary>
        public static readonly DependencyProperty ShowFrameProperty = DependencyProperty.Register("ShowFrame",
                                                                                typeof(bool),
                                                                                typeof(StandardBaseContent),
                                                                                new PropertyMetadata(true));

        public bool ShowFrame
        {
            get { return (bool)this.GetValue(ShowFrameProperty); }
            set { this.SetValue(ShowFrameProperty, value); }
        }
        static StandardBaseContent()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(StandardBaseContent), new FrameworkPropertyMetadata(typeof(StandardBaseContent)));
        }
    }
}
