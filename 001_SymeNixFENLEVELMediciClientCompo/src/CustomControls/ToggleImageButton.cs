/*
 * Toggle button that carries an image and a tooltip string for each of three states: checked,
 * unchecked and disabled. All six are dependency properties that default to null. Nothing in the
 * class reads them beyond the CLR wrappers, so the styles and templates that bind them decide
 * which image and tooltip appear.
 */
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.CustomControls
{
    public class ToggleImageButton : ToggleButton
    {

        /// <summary>
        /// One ImageSource per state, registered without a change callback, so a new image only
        /// shows through whatever binds to it.
        /// </summary>
        public static readonly DependencyProperty ImageCheckProperty = DependencyProperty.Register(
            "ImageCheck",
            typeof(ImageSource), typeof(ToggleImageButton), new PropertyMetadata(null));

        public static readonly DependencyProperty ImageUncheckProperty = DependencyProperty.Register(
            "ImageUncheck",
            typeof(ImageSource), typeof(ToggleImageButton), new PropertyMetadata(null));

        public static readonly DependencyProperty ImageDisabledProperty = DependencyProperty.Register(
            "ImageDisabled",
            typeof(ImageSource), typeof(ToggleImageButton), new PropertyMetadata(null));

        /// <summary>
        /// Tooltip text per state, stored as plain strings; null means no text is supplied for that
        /// state.
        /// </summary>
        public static readonly DependencyProperty ToolTipImageCheckProperty = DependencyProperty.Register(
            "ToolTipImageCheck",
            typeof(string), typeof(ToggleImageButton), new PropertyMetadata(null));

        public static readonly DependencyProperty ToolTipImageUncheckProperty = DependencyProperty.Register(
            "ToolTipImageUncheck",
            typeof(string), typeof(ToggleImageButton), new PropertyMetadata(null));

        public static readonly DependencyProperty ToolTipImageDisabledProperty = DependencyProperty.Register(
            "ToolTipImageDisabled",
            typeof(string), typeof(ToggleImageButton), new PropertyMetadata(null));

        static ToggleImageButton()
        {
            // Points the default style lookup at ToggleImageButton, so the button takes its look
            // from a style keyed on this type rather than the ToggleButton one.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ToggleImageButton), new FrameworkPropertyMetadata(typeof(ToggleImageButton)));
            
        }

        /// <summary>
        /// Wrappers only call GetValue and SetValue; bindings and XAML bypass them, so checks added
        /// here would not run for those.
        /// </summary>
        public ImageSource ImageCheck
        {
            get { return (ImageSource)GetValue(ImageCheckProperty); }
            set { SetValue(ImageCheckProperty, value); }
        }

        public ImageSource ImageUncheck
        {
            get { return (ImageSource)GetValue(ImageUncheckProperty); }
            set { SetValue(ImageUncheckProperty, value); }
        }

        public ImageSource ImageDisabled
        {
            get { return (ImageSource)GetValue(ImageDisabledProperty); }
            set { SetValue(ImageDisabledProperty, value); }
        }

        public string ToolTipImageCheck
        {
            get { return (string)GetValue(ToolTipImageCheckProperty); }
            set { SetValue(ToolTipImageCheckProperty, value); }
        }

        public string ToolTipImageUncheck
        {
            get { return (string)GetValue(ToolTipImageUncheckProperty); }
            set { SetValue(ToolTipImageUncheckProperty, value); }
        }

        public string ToolTipImageDisabled
        {
            get { return (string)GetValue(ToolTipImageDisabledProperty); }
            set { SetValue(ToolTipImageDisabledProperty, value); }
        }
    }
}
