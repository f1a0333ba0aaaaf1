using System;
using System.Windows;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.MessageBox
{
    /// <summary>
    /// Finestra di messaggio modale del programma, con il risultato scelto dall'utente.
    /// </summary>
    public class MessageBoxExWindow : Window
    {
        private MessageBoxResult result;

        private MessageBoxExWindow(string caption, MessageBoxResult closedResult, MessageBoxOptions options)
        {
            Title = caption;
            result = closedResult;
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Topmost = (options & (MessageBoxOptions.ServiceNotification | MessageBoxOptions.DefaultDesktopOnly)) != 0;
            FlowDirection = (options & MessageBoxOptions.RtlReading) != 0 ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
        }

        public static MessageBoxResult Show(Action<MessageBoxExWindow> configure, string text, string caption, MessageBoxButton button,
            MessageBoxImage icon = MessageBoxImage.None, MessageBoxResult defaultResult = MessageBoxResult.None, MessageBoxOptions options = MessageBoxOptions.None)
        {
            return ShowError(configure, text, caption, button, icon, defaultResult, options, null, null);
        }

        public static MessageBoxResult ShowError(Action<MessageBoxExWindow> configure, string text, string caption, MessageBoxButton button,
            MessageBoxImage icon, MessageBoxResult defaultResult, MessageBoxOptions options, ThrownException error, OnSendErrorEventHandler sendError)
        {
            // Closing the window from its title bar answers as Cancel, or No, or OK when that is the only choice.
            MessageBoxResult closed = button == MessageBoxButton.YesNo ? MessageBoxResult.No : button == MessageBoxButton.OK ? MessageBoxResult.OK : MessageBoxResult.Cancel;
            var window = new MessageBoxExWindow(caption, closed, options);
            window.Content = new MessageBoxExControl(window, text, button, icon, defaultResult, error, sendError);
            configure?.Invoke(window);
            if (window.Owner == null)
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            window.ShowDialog();
            return window.result;
        }

        internal void CloseWith(MessageBoxResult chosen)
        {
            result = chosen;
            Close();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            IconHelper.RemoveIcon(this);
        }
    }
}
