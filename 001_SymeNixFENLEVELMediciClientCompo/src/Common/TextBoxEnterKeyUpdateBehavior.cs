/*
 * Makes the Enter key in a text box move focus to the next control. A binding that updates on lost
 * focus then commits the typed text.
 */
using System.Windows.Interactivity;
using System.Windows.Controls;
using System.Windows.Input;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Common
{
    public class TextBoxEnterKeyUpdateBehavior : Behavior<TextBox>
    {
        protected override void OnAttached()
        {
            // The base call and the handler hookup run only when an element is attached, and
            // detaching follows the same rule.
            if (this.AssociatedObject != null)
            {
                base.OnAttached();
                this.AssociatedObject.KeyDown += new KeyEventHandler(AssociatedObject_KeyDown);
            }
        }

        protected override void OnDetaching()
        {
            if (this.AssociatedObject != null)
            {
                this.AssociatedObject.KeyDown -= new KeyEventHandler(AssociatedObject_KeyDown);
                base.OnDetaching();
            }
        }

        void AssociatedObject_KeyDown(object sender, KeyEventArgs e)
        {
            TextBox txtBox = sender as TextBox;
            if (txtBox == null)
            {
                return;
            }
            // Other keys pass through untouched, and Enter is not marked handled, so other
            // handlers still receive it.
            if (e.Key != Key.Enter)
            {
                return;
            }
            if (e.Key == Key.Enter)
            {
                txtBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }
    }
}
