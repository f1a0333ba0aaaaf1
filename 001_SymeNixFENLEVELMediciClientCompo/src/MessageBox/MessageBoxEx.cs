/*
 * Shows application message and error dialogs through MessageBoxExWindow, following the WPF
 * MessageBox.Show overloads. Each public overload resolves the main window and forwards to
 * ShowCore or ShowCoreError. Those methods default the caption to the application name and attach
 * the owner only when it is loaded. Error display also reads a shared static flag that mutes
 * errors for about a second after a SilentException, maps LoginException to localized texts, and
 * hands the OnSendError subscribers to the error window. ShowPrompt asks for a value in a
 * WinPromptBox and converts the typed text to the caller's type.
 */
using System;
using System.Collections.Generic;
using System.Text;

using SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions;

using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Threading;

using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Windows;


using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Properties;



namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.MessageBox
{
    public static class MessageBoxEx
    {
        #region Variabili private

        /// <summary>
        /// Set when a SilentException arrives and cleared by SuppressErrorTimer's tick; while true,
        /// ShowCoreError returns OK without showing anything.
        /// </summary>
        static bool SuppressError;

        // la variabile statica SuppressErrorTimer evita la visualizzazione di
        // più finestre di errore quando sopravvengono più eccezioni di errore vincolenti
        static readonly DispatcherTimer SuppressErrorTimer = new DispatcherTimer(
            new TimeSpan(0, 0, 1), DispatcherPriority.Normal, (s, e) => { SuppressError = false; SuppressErrorTimer.Stop(); }, Dispatcher.CurrentDispatcher);

        #endregion

        #region Eventi pubblici

        /// <summary>
        /// Backing delegate for OnSendError; ShowCoreError reads it once per call and passes it to
        /// the error window.
        /// </summary>
        static OnSendErrorEventHandler OnSendErrorEvent;
        public static event OnSendErrorEventHandler OnSendError
        {
            // Retries Combine on a fresh snapshot until CompareExchange confirms no other thread
            // replaced the delegate in between, so concurrent subscriptions are not lost and no
            // lock is taken.
            add
            {
                OnSendErrorEventHandler handler2;
                OnSendErrorEventHandler onSendError = OnSendErrorEvent;
                do
                {
                    handler2 = onSendError;
                    OnSendErrorEventHandler value2 = (OnSendErrorEventHandler)Delegate.Combine(handler2, value);
                    onSendError = System.Threading.Interlocked.CompareExchange<OnSendErrorEventHandler>(ref OnSendErrorEvent, value2, handler2);
                }
                while (onSendError != handler2);
            }
            // Same retry loop with Delegate.Remove; removing a handler that is not subscribed
            // leaves the delegate unchanged.
            remove
            {
                OnSendErrorEventHandler handler2;
                OnSendErrorEventHandler onSendError = OnSendErrorEvent;
                do
                {
                    handler2 = onSendError;
                    OnSendErrorEventHandler value2 = (OnSendErrorEventHandler)Delegate.Remove(handler2, value);
                    onSendError = System.Threading.Interlocked.CompareExchange<OnSendErrorEventHandler>(ref OnSendErrorEvent, value2, handler2);
                } while (onSendError != handler2);
            }
        }
        #endregion

        #region Metodi Privati Statici

        /// <summary>
        /// Returns null when there is no application or main window; reading MainWindow off the UI
        /// thread throws, and the catch turns that into null too, so the dialog opens without an
        /// owner.
        /// </summary>
        static Window GetMainWindow()
        {
            try
            {
                if (Application.Current != null && Application.Current.MainWindow != null)
                {
                    return Application.Current.MainWindow;
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        #endregion

        #region Metodi Pubblici

        public static MessageBoxResult Show(string messageBoxText)
        {
            return ShowCore(GetMainWindow(), messageBoxText);
        }

        public static MessageBoxResult ShowError(ThrownException thrownException)
        {
            return ShowCoreError(GetMainWindow(), thrownException);
        }


        public static MessageBoxResult Show(string messageBoxText, string caption)
        {
            return ShowCore(GetMainWindow(), messageBoxText, caption);
        }

        public static MessageBoxResult ShowError(ThrownException thrownException, string caption)
        {
            return ShowCoreError(GetMainWindow(), thrownException, caption);
        }


        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            return ShowCore(GetMainWindow(), messageBoxText, caption, button);
        }

        public static MessageBoxResult ShowError(ThrownException thrownException, string caption, MessageBoxButton button)
        {
            return ShowCoreError(GetMainWindow(), thrownException, caption, button);
        }


        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return ShowCore(GetMainWindow(), messageBoxText, caption, button, icon);
        }

        public static MessageBoxResult ShowError(ThrownException thrownException, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return ShowCoreError(GetMainWindow(), thrownException, caption, button, icon);
        }


        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult)
        {
            return ShowCore(GetMainWindow(), messageBoxText, caption, button, icon, defaultResult);
        }


        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult, MessageBoxOptions options)
        {
            return ShowCore(GetMainWindow(), messageBoxText, caption, button, icon, defaultResult, options);
        }

        /// <summary>
        /// The owner is set inside the callback that MessageBoxExWindow runs on the new window, and
        /// only if it is loaded, because WPF rejects a window that was never shown as Owner.
        /// </summary>
        private static MessageBoxResult ShowCore(Window owner, string messageBoxText, string caption = null, MessageBoxButton button = MessageBoxButton.OK, MessageBoxImage icon = MessageBoxImage.Asterisk, MessageBoxResult defaultResult = MessageBoxResult.None, MessageBoxOptions options = MessageBoxOptions.None)
        {

            // Only null falls back to the application name; an empty caption is kept as given.
            if (caption == null)
            {
                caption = Instances.Instance.ApplicationName;
            }

            return MessageBoxExWindow.Show((messageBoxWindow) => 
            { 
                if (owner != null && owner.IsLoaded) 
                    messageBoxWindow.Owner = owner; 
            }, messageBoxText, caption, button, icon, defaultResult, options);
        }
        #endregion

        private static MessageBoxResult ShowCoreError(Window owner, ThrownException thrownException, string caption = null, MessageBoxButton button = MessageBoxButton.OK, MessageBoxImage icon = MessageBoxImage.Hand)
        {
            // Within a second of a SilentException, every error call returns OK at once, including
            // ones that would otherwise show a dialog.
            if (SuppressError)
            {
                return MessageBoxResult.OK;
            }

            // The SilentException itself is never shown; it only starts the mute. Further ones
            // during the mute hit the check above and do not restart the timer.
            if (thrownException.InnerException is SilentException)
            {
                SuppressError = true;
                SuppressErrorTimer.Start();
                return MessageBoxResult.OK;
            }

            if (caption == null)
            {
                caption = Instances.Instance.ApplicationName;
            }


            if (thrownException.InnerException is LoginException)
            {

                // The login code selects the resource key, e.g. a code of 3 gives
                // "LOGIN_EXCEPTION_3"; a code with no resource falls back to the generic text.
                string resource = Resources.ResourceManager.GetString("LOGIN_EXCEPTION_" +
                    (thrownException.InnerException as LoginException).LoginExceptionCode);

                if (string.IsNullOrEmpty(resource))
                {
                    resource = Resources.LOGIN_EXCEPTION_GENERICA;
                }

                // This path uses the login header and the Exclamation icon, so the caption and
                // icon arguments have no effect here.
                return MessageBoxExWindow.Show((messageBoxWindow) =>
                { 
                    if (owner != null && owner.IsLoaded)
                        messageBoxWindow.Owner = owner; 
                }, resource, Resources.HEADER_LOGIN_EXCEPTION, button, icon: MessageBoxImage.Exclamation);
            }

            // Any other exception shows its ErrorMessage, and the exception and the current
            // OnSendError subscribers are passed along to the error window.
            return MessageBoxExWindow.ShowError((messageBoxWindow) =>
            { 
                if (owner != null && owner.IsLoaded)
                    messageBoxWindow.Owner = owner; 
            }, thrownException.ErrorMessage, caption, button, icon, MessageBoxResult.None, MessageBoxOptions.None, thrownException, OnSendErrorEvent);
        }

        #region Prompt

        /// <summary>
        /// Seeds the prompt with value.ToString(), so value must not be null. On OK the text goes
        /// through Convert.ChangeType: with T as int, "42" sets value to 42 and returns OK, while
        /// "4x2" throws, resets value to 0, shows an invalid-value message and returns Cancel.
        /// Cancelling the prompt also resets value to default(T) instead of keeping the original.
        /// </summary>
        public static MessageBoxResult ShowPrompt<T>(string text, string caption, ref T value, int? maxLength = null)
        {
            var prompt = new WinPromptBox(text, caption, value.ToString(), maxLength);
            var bln = prompt.ShowDialog();

            if (bln.HasValue && bln.Value)
            {
                try
                {
                    value = (T)Convert.ChangeType(prompt.Valore, typeof(T));
                    return MessageBoxResult.OK;
                }
                catch (Exception)
                {
                    value = default(T);
                    Show(Resources.VALORE_NON_VALIDO, Resources.ERRORE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return MessageBoxResult.Cancel;
                }
            }
            else
            {
                value = default(T);
                return MessageBoxResult.Cancel;
            }
        }
        #endregion

    }
}
