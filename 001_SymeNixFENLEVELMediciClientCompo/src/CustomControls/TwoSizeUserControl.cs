/*
 * A UserControl base that carries a size mode and two DataTemplates, a small one and a hidden one,
 * as dependency properties for its style and subclasses to use. Whenever the size mode changes,
 * the property callback calls ApplyTemplate on the control. The static constructor points the
 * default style key at this type, so a theme style keyed on TwoSizeUserControl is the one picked
 * up.
 */
using System.Windows;
using System.Windows.Controls;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.CustomControls
{
    public class TwoSizeUserControl : UserControl
    {
        public static readonly DependencyProperty ControlSizeModeProperty = DependencyProperty.Register("ControlSizeMode", typeof(ControlSize), typeof(TwoSizeUserControl),
            new PropertyMetadata(ControlSizeModeChangedCallback)
            );

        public ControlSize ControlSizeMode
        {
            get { return (ControlSize)GetValue(ControlSizeModeProperty); }
            set { SetValue(ControlSizeModeProperty, value); }
        }

        /// <summary>
        /// WPF calls this only when the effective value of ControlSizeMode changes. The owner is
        /// checked with as, so an owner that is not a TwoSizeUserControl is ignored rather than
        /// throwing.
        /// </summary>
        private static void ControlSizeModeChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TwoSizeUserControl control = d as TwoSizeUserControl;
            if (control != null)
            {
                control.ApplyTemplate();
            }
        }

        /// <summary>
        /// Defaults to null, as does HiddenTemplate, so there is no template until a style or
        /// caller sets one.
        /// </summary>
        public static readonly DependencyProperty SmallTemplateProperty = DependencyProperty.Register("SmallTemplate", typeof(DataTemplate), typeof(TwoSizeUserControl),
            new PropertyMetadata(null)
            );

        public DataTemplate SmallTemplate
        {
            get { return (DataTemplate)GetValue(SmallTemplateProperty); }
            set { SetValue(SmallTemplateProperty, value); }
        }

        public static readonly DependencyProperty HiddenTemplateProperty = DependencyProperty.Register("HiddenTemplate", typeof(DataTemplate), typeof(TwoSizeUserControl),
            new PropertyMetadata(null)
            );

        public DataTemplate HiddenTemplate
        {
            get { return (DataTemplate)GetValue(HiddenTemplateProperty); }
            set { SetValue(HiddenTemplateProperty, value); }
        }

        static TwoSizeUserControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TwoSizeUserControl),
                    new FrameworkPropertyMetadata(typeof(TwoSizeUserControl)));
        }
    }
}
