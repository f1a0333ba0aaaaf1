/*
 * Makes a button open its context menu as a drop-down below it when clicked. A flag set on opening
 * and cleared by the menu's Closed event stops further clicks from reopening the menu while it is
 * open. The Closed handler removes itself each time it runs.
 */
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Common
{
    public class DropDownButtonBehavior : Behavior<Button>
    {
        private bool isContextMenuOpen = false;

        protected override void OnAttached()
        {
            base.OnAttached();
            // The true argument makes the handler run even when the click was already marked
            // handled.
            this.AssociatedObject.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(this.AssociatedObject_Click), true);

        }

        void AssociatedObject_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.Button btn = sender as Button;
            if (btn != null && btn.ContextMenu != null && !this.isContextMenuOpen)
            {
                // This handler is added on each opening and removed in ContextMenu_Closed, so
                // handlers do not pile up.
                btn.ContextMenu.AddHandler(ContextMenu.ClosedEvent, new RoutedEventHandler(this.ContextMenu_Closed), true);
                btn.ContextMenu.PlacementTarget = btn;
                btn.ContextMenu.Placement = PlacementMode.Bottom;
                btn.ContextMenu.IsOpen = true;
                // A context menu is not in the button's visual tree and does not inherit its
                // DataContext, so the DataContext is copied here.
                btn.ContextMenu.DataContext = ((FrameworkElement) sender).DataContext;
                this.isContextMenuOpen = true;
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            this.AssociatedObject.RemoveHandler(ButtonBase.ClickEvent, new RoutedEventHandler(this.AssociatedObject_Click));
        }

        private void ContextMenu_Closed(object sender, RoutedEventArgs e)
        {
            this.isContextMenuOpen = false;
            ContextMenu cm = sender as ContextMenu;
            if (cm != null)
            {
                cm.RemoveHandler(ContextMenu.ClosedEvent, new RoutedEventHandler(this.ContextMenu_Closed));
            }
        }
    }
}
