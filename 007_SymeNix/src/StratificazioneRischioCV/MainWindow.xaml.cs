/*
 * Hosts the main, left and right frames and binds them to the shared content navigator. A
 * navigation request is first offered to OnRequestToNavigate, which can veto it when the main page
 * refuses to be left. An accepted navigation reaches OnNavigateTo, which clears and re-navigates
 * only the frames whose page changed. Change notifications are queued to every frame page except
 * the sender. After loading, the window also handles closing, periodic authentication checks
 * (server ping or OAuth token checks) and a full-screen toggle that saves and restores the window
 * geometry.
 */
namespace SymeNix.StratificazioneRischioCV
{
    using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls;
    using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.BaseClasses;
    using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Common;
    using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.CustomControls;
    using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.MessageBox;
    using SymeNix.FENLEVEL.Medici.ClientComponents.Utenti;
    using SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions;
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Navigation;
    using System.Windows.Threading;

    /// <summary>
    /// Logica di interazione per MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Cast from the shared instance so GotoPage can be called on it; the cast throws if the
        /// shared navigator is of another type.
        /// </summary>
        private ContentNavigator _contentNavigator;
        /// <summary>
        /// Geometry saved by SwitchFullScreen on entering full screen and read back on leaving it,
        /// so these are meaningful only after one switch.
        /// </summary>
        private double _lastHeight;
        private double _lastWidth;
        private Point _lastPosition;
        private WindowState _lastState;

        public MainWindow()
        {
            this.InitializeComponent();

            Instances.Instance.ApplicationName = Properties.Resources.APPLICATION_NAME;

            // Inizializza le variabili
            _contentNavigator = (ContentNavigator)Instances.Instance.ContentNavigator;
            // Gestisco l'evento di cambio pagina
            Instances.Instance.ContentNavigator.OnNavigateTo += ContentNavigator_OnNavigateTo;
            // Lets the current main page veto any navigation before the navigator commits it.
            Instances.Instance.ContentNavigator.OnRequestToNavigate += ContentNavigator_OnRequestToNavigate;
            Instances.Instance.ContentNavigator.OnDispatchChanges += ContentNavigator_OnDispatchChanges;

            // Exposed so that CheckToken can see which windows are open and close them all on
            // logout.
            Instances.Instance.WindowsContainer = this.WindowsContainer;
            this.Loaded += MainWindow_Loaded;
            // The handlers are already subscribed at this point, so this first request reaches
            // OnNavigateTo and shows the login page in MainFrame with the side frames empty.
            _contentNavigator.GotoPage(null, Pages.PAGE_LOGIN, Pages.EMPTY_PAGE, Pages.EMPTY_PAGE);

            // Tolgo i KeyBinding per il browser back/forward e refresh con F5
            NavigationCommands.BrowseBack.InputGestures.Clear();
            // These gesture collections belong to static commands, so clearing them affects every
            // frame in the process, not just this window.
            NavigationCommands.BrowseForward.InputGestures.Clear();
            NavigationCommands.Refresh.InputGestures.Clear();
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Closing is handled only once the window has loaded; a close before that runs no
                // leave check and no DLL unload.
                this.Closing += this.MainWindow_Closing;
                Instances.Instance.NotifyArea = this.NotifyArea;

                // From here on, every OnAuthCheck raised by the shared instance runs CheckAuth on
                // this window.
                Instances.Instance.OnAuthCheck += (s, ev) => { this.CheckAuth(); };
            }
            catch (ThrownException tex)
            {
                MessageBoxEx.ShowError(tex);
                Close();
            }
            catch (Exception ex)
            {
                MessageBoxEx.ShowError(new ThrownException("Errore durante il caricamento dell'applicazione", ex));
                Close();
            }
        }

        private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // If the page refuses, e.Cancel keeps the window open and the return also skips
                // the DLL unload below.
                if (this.MainFrame.Content is ICheckCanLeavePage == true)
                {
                    //Controllo se posso lasciare la pagina corrente
                    if (((ICheckCanLeavePage)this.MainFrame.Content).CanLeavePage() == false)
                    {
                        e.Cancel = true;
                        return;
                    }
                }
                // Both this path and the logout path in CheckToken consult the unloaded flag
                // before calling UnloadDLL.
                if (!Instances.Instance.unloaded)
                {
                    StratificazioneRischioCVDataAccess.UnloadDLL();
                }
            }
            catch (ThrownException tex)
            {
                // Errors are only shown; the close is not cancelled, so the window still shuts.
                MessageBoxEx.ShowError(tex);
            }
            catch (Exception ex)
            {
                MessageBoxEx.ShowError(new ThrownException("Errore durante il caricamento dell'applicazione", ex));
            }
        }

        private void Frame_ContentRendered(object sender, EventArgs e)
        {
            // Clears the wait cursor set by OnNavigateTo once a frame has rendered its new
            // content.
            Mouse.OverrideCursor = null;
        }

        private void ContentNavigator_OnDispatchChanges(object sender, DispatchChangesEventArgs e)
        {
            // != on object compares references, so the page that raised the change never receives
            // it back. The frame content is read when the queued action runs, not when it is
            // queued, and the BasePage cast throws for any other content type.
            if (this.MainFrame.Content != null && this.MainFrame.Content != sender)
            {
                this.Dispatcher.BeginInvoke(new Action(() => { ((BasePage)this.MainFrame.Content).OnReceiveChanges(sender, e); }), System.Windows.Threading.DispatcherPriority.ContextIdle, null);
            }
            if (this.RightFrame.Content != null && this.RightFrame.Content != sender)
            {
                this.Dispatcher.BeginInvoke(new Action(() => { ((BasePage)this.RightFrame.Content).OnReceiveChanges(sender, e); }), System.Windows.Threading.DispatcherPriority.ContextIdle, null);
            }
            if (this.LeftFrame.Content != null && this.LeftFrame.Content != sender)
            {
                this.Dispatcher.BeginInvoke(new Action(() => { ((BasePage)this.LeftFrame.Content).OnReceiveChanges(sender, e); }), System.Windows.Threading.DispatcherPriority.ContextIdle, null);
            }
        }

        private void ContentNavigator_OnRequestToNavigate(object sender, ContentNavigationEventArgs e)
        {
            // The leave check is skipped when no user is logged in or the user is logging out, so
            // a logout navigation is never blocked by the page.
            if (this.MainFrame.Content is ICheckCanLeavePage == true && Instances.Instance.LoggedUser != null && !Instances.Instance.LoggedUser.Logout)
            {
                //Controllo se posso lasciare la pagina corrente
                if (((ICheckCanLeavePage)this.MainFrame.Content).CanLeavePage() == false)
                {
                    e.CancelNavigation = true;
                }
            }
        }

        private void ContentNavigator_OnNavigateTo(object sender, ContentNavigationEventArgs e)
        {
            //Gestisco il cursore dell'attesa (CaricamentoPage)
            Mouse.OverrideCursor = Cursors.Wait;

            // The flags come from Navigator.GotoPage: passing SAME_PAGE as main page yields the
            // previous page, so IsToPageChanged is false and MainFrame is left untouched.
            if (e.IsToPageChanged == true)
            {
                this.ClearFrame(this.MainFrame);
                // A null ToPage (EMPTY_PAGE) still navigates, which leaves the frame showing
                // nothing.
                if (e.ToPage != null)
                {
                    ((BasePage)e.ToPage).MainFrame = this.MainFrame;
                }
                this.MainFrame.Navigate(e.ToPage);
            }

            if (e.IsLeftPageChanged == true)
            {
                this.ClearFrame(this.LeftFrame);
                if (e.LeftPage != null)
                {
                    ((BasePage)e.LeftPage).MainFrame = this.LeftFrame;
                }
                this.LeftFrame.Navigate(e.LeftPage);
            }

            if (e.IsRightPageChanged == true)
            {
                this.ClearFrame(this.RightFrame);
                if (e.RightPage != null)
                {
                    ((BasePage)e.RightPage).MainFrame = this.RightFrame;
                }
                this.RightFrame.Navigate(e.RightPage);
            }

            // With no frame navigated, no ContentRendered follows to reset the wait cursor, so it
            // is cleared here.
            if (e.IsRightPageChanged == false && e.IsLeftPageChanged == false && e.IsToPageChanged == false)
            {
                //se non è cambiato alcunché c'è un errore e devo toggliere il cursore di attesa quando naviga la pagina (cioè mai)
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// RemoveBackEntry removes the most recent back entry and returns null once the back stack
        /// is empty, so the loop empties the back history; forward entries are not removed by this
        /// call.
        /// </summary>
        private void ClearFrame(Frame frame)
        {
            // Clear Journal
            if (frame.CanGoBack || frame.CanGoForward)
            {
                JournalEntry j;
                do
                {
                    j = frame.RemoveBackEntry();
                } while (j != null);
            }
        }

        /// <summary>
        /// Both branches queue their work through RunAsync at Background priority rather than
        /// running it inline.
        /// </summary>
        private void CheckAuth()
        {
            if (Instances.Instance.VersioneOAuth)
            {
                this.RunAsync(() => { this.CheckToken(); }, DispatcherPriority.Background, true);
            }
            else
            {
                // pinga server
                this.RunAsync(() => { CommonControlsDataAccess.Ping(); }, DispatcherPriority.Background, true);
            }
        }

        private void CheckToken()
        {
            if (Instances.Instance.LoggedUser.OAuth is SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Utenti.OAuth)
            {
                // Example: with LastRequest at 10:00 and the clock at 11:05, 10:00 <= 10:05 holds
                // and the password prompt is due. LastRequest is reset first, so another check
                // within the hour does not prompt again.
                if (Instances.Instance.LoggedUser.LastRequest <= DateTime.Now.AddMinutes(-60))
                {
                    Instances.Instance.LoggedUser.LastRequest = DateTime.Now;
                    // At most one password window is opened; if one is already open, execution
                    // falls through to the token refresh check.
                    if (Instances.Instance.WindowsContainer.OpenWindows.ToList().Where(x => x is WinEnterPassword).ToList().Count == 0)
                    {
                        WinEnterPassword wp = new WinEnterPassword(Instances.Instance.LoggedUser, true);
                        wp.ShowDialog();
                        if (Instances.Instance.LoggedUser.Logout)
                        {
                            try
                            {
                                Instances.Instance.WindowsContainer.CloseAllWindows();
                            }
                            catch { }
                            if (!Instances.Instance.unloaded)
                            {
                                StratificazioneRischioCVDataAccess.UnloadDLL();
                            }
                        }
                        // After the dialog the method returns, so the token refresh check below is
                        // skipped on this pass.
                        return;
                    }
                }

                // Example: a token expiring at 12:00 UTC is refreshed on any check made from 11:50
                // UTC onward.
                if (Instances.Instance.LoggedUser.OAuth is SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Utenti.OAuth && Instances.Instance.LoggedUser.OAuth.ExpiresOn is DateTimeOffset && Instances.Instance.LoggedUser.OAuth.ExpiresOn.Value.AddMinutes(-10) <= System.DateTime.UtcNow)
                {
                    Instances.Instance.RestManager.RefreshToken();
                }
            }

        }

        private void Menu_OnAutoHideChanged(object sender, EventArgs e)
        {
            try
            {
                if (Equals(sender, this.menuPanelButton))
                {
                    // In auto-hide mode the menu button moves to row 1, otherwise it stays in row
                    // 0; the info button uses rows 1 and 2.
                    Grid.SetRow(this.menuPanelButton, this.menuPanelButton.AutoHide ? 1 : 0);
                }
                else if (Equals(sender, this.infoPanelButton))
                {
                    Grid.SetRow(this.infoPanelButton, this.infoPanelButton.AutoHide ? 1 : 2);
                }
            }
            catch (ThrownException tex)
            {
                MessageBoxEx.ShowError(tex);
            }
            catch (Exception ex)
            {
                MessageBoxEx.ShowError(new ThrownException(ex.Message, ex));
            }
        }

        private void FullScreen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.SwitchFullScreen();
            }
            catch (ThrownException tex)
            {
                MessageBoxEx.ShowError(tex);
            }
            catch (Exception ex)
            {
                MessageBoxEx.ShowError(new ThrownException(ex.Message, ex));
            }
        }

        private void SwitchFullScreen()
        {
            // A window style of None marks full-screen mode, so this style check alone decides
            // which way the toggle goes.
            if (this.WindowStyle != WindowStyle.None)
            {
                // The saved position is the screen point of the client area origin, and the
                // restore branch writes it back into Left and Top.
                this._lastPosition = this.PointToScreen(new Point(0, 0));
                this._lastHeight = this.Height;
                this._lastWidth = this.Width;
                this._lastState = this.WindowState;
                this.Topmost = true;
                this.Width = SystemParameters.PrimaryScreenWidth;
                this.Height = SystemParameters.PrimaryScreenHeight;
                this.Top = 0;
                this.Left = 0;
                this.WindowState = WindowState.Normal;
                this.WindowStyle = WindowStyle.None;
                this.ResizeMode = ResizeMode.NoResize;
                this.menuPanelButton.AutoHide = true;
                this.infoPanelButton.AutoHide = true;
            }
            else
            {
                // The restore branch reverses each setting of the branch above, using the size,
                // position and state saved when entering full screen.
                this.WindowStyle = WindowStyle.SingleBorderWindow;
                this.WindowState = this._lastState;
                this.ResizeMode = ResizeMode.CanResize;
                this.Topmost = false;
                this.Width = this._lastWidth;
                this.Height = this._lastHeight;
                this.Left = this._lastPosition.X;
                this.Top = this._lastPosition.Y;
                this.menuPanelButton.AutoHide = false;
                this.infoPanelButton.AutoHide = false;
            }
        }


    }
}
