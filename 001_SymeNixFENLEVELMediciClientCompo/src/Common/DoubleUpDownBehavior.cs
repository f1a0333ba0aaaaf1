/*
 * Attached property that, when set true on a DoubleUpDown, filters typed text so that only digits
 * and a decimal separator reach the control. Turning it on attaches a static PreviewTextInput
 * handler, and turning it off detaches the same handler. Typing either '.' or ',' is replaced with
 * the current culture's decimal separator by starting a new text composition.
 */
using System.Windows;
using System.Windows.Input;
using Xceed.Wpf.Toolkit;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Common
{
    public static class DoubleUpDownBehavior
    {
        public static readonly DependencyProperty RestrictInputProperty =
            DependencyProperty.RegisterAttached(
                "RestrictInput",
                typeof(bool),
                typeof(DoubleUpDownBehavior),
                new UIPropertyMetadata(false, OnRestrictInputChanged));

        public static bool GetRestrictInput(DoubleUpDown ctrl)
        {
            return (bool)ctrl.GetValue(RestrictInputProperty);
        }

        public static void SetRestrictInput(DoubleUpDown ctrl, bool value)
        {
            ctrl.SetValue(RestrictInputProperty, value);
        }

        private static void OnRestrictInputChanged(
            DependencyObject depObj,
            DependencyPropertyChangedEventArgs e)
        {
            var doubleUpDown = depObj as DoubleUpDown;
            if (doubleUpDown == null)
                return;

            if (!(e.NewValue is bool))
                return;

            if ((bool)e.NewValue)
            {
                doubleUpDown.PreviewTextInput +=
                    new TextCompositionEventHandler(OnPreviewTextInput);
            }
            else
            {
                doubleUpDown.PreviewTextInput -=
                    new TextCompositionEventHandler(OnPreviewTextInput);
            }
        }

        private static void OnPreviewTextInput(object sender,
            TextCompositionEventArgs e)
        {
            // Only the first character is tested, so a multi-character input that starts with a
            // digit passes whole.
            if (char.IsNumber(e.Text[0]))
                return;

            if (e.Text == System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)
                return;

            // Only the separator that is not the culture's own reaches this point. With an Italian
            // culture, for example, typing '.' is swallowed and a ',' composition is started in
            // its place.
            if (e.Text == "." || e.Text == ",")
            {
                e.Handled = true;
                TextCompositionManager.StartComposition(new TextComposition(InputManager.Current, e.OriginalSource as IInputElement, System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator));
                return;
            }
            // Everything else is blocked, including letters, spaces and the minus sign.
            e.Handled = true;
        }
    }
}
