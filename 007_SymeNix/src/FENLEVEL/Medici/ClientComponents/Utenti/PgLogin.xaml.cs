/*
 * Drives the login page. The constructor fills the centre list and preselects the last user and
 * centre saved in the settings, or the only centre when there is just one. Choosing a centre shows
 * the PIN panel when that centre asks for a PIN. On access, the page checks that a centre is
 * chosen and replaces the shared RestManager. It then logs in through UtentiDataAccess, stores the
 * user as the logged user, saves the last user and centre, shows one message per distinct
 * post-login action and goes to Pages.PAGE_STRATIFICAZIONE_RISCHIO_CV. Any failure is shown in a
 * message box and leaves the page where it is.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls;
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.BaseClasses;
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.MessageBox;
using SymeNix.FENLEVEL.Medici.ClientComponents.MyStarConnectMedici.Common;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.BaseClasses;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Utenti;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.Utenti
{
    /// <summary>
    /// Prima pagina del programma: utente, password, centro (e PIN se il centro lo chiede). Dopo l'accesso
    /// ricorda utente e centro e passa alla ricerca dei pazienti.
    /// </summary>
    public partial class PgLogin : BasePage
    {
        public PgLogin(ContentNavigator navigator)
            : base(navigator, Instances.Instance.RestManager)
        {
            InitializeComponent();
            cmbCentro.ItemsSource = Instances.Instance.Centri;
            if (ApplicationSettings.Instance != null)
            {
                txtUtente.Text = ApplicationSettings.Instance.LastLoggedUser;
                cmbCentro.SelectedValue = ApplicationSettings.Instance.LastIdCentro;
            }
            // This runs after the saved centre is applied, so the single centre is picked only
            // when nothing got selected above, for example when no settings exist or the saved id
            // matched no centre.
            if (cmbCentro.SelectedItem == null && Instances.Instance.Centri != null && Instances.Instance.Centri.Count == 1)
                cmbCentro.SelectedIndex = 0;
        }

        private void CmbCentro_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var centro = cmbCentro.SelectedItem as Centro;
            // BtnAccedi_Click reads this visibility to decide whether to send the PIN, so while
            // the panel is hidden the PIN goes as null even if text was typed.
            pnlPin.Visibility = centro != null && centro.ShowPinCodeLogin ? Visibility.Visible : Visibility.Collapsed;
        }

        private void BtnAccedi_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var centro = cmbCentro.SelectedItem as Centro;
                // The code goes as the ThrownException's message and is shown by the first catch
                // below; nothing else on the page changes.
                if (centro == null)
                    throw new ThrownException(nameof(LoginExceptionCodeEnum.IdCentroMissing), new LoginException(nameof(LoginExceptionCodeEnum.IdCentroMissing)));

                // The manager must be in place before LoggedUser, whose setter starts its session check.
                Instances.Instance.RestManager = new CommonControls.RestManager(Instances.Instance.ServiceAddress);
                // A new manager is made on every attempt, and the page's own RestManager is
                // pointed at it, so this page uses the same instance that UtentiDataAccess.Login
                // reads in remote mode.
                RestManager = Instances.Instance.RestManager;
                ServiceResultWithAction<UtenteLoginResult, PostLoginAction> result =
                    UtentiDataAccess.Login(txtUtente.Text.Trim(), txtPassword.Password, centro.IdCentro, pnlPin.Visibility == Visibility.Visible ? txtPin.Password : null);

                UtenteLogin utente = result.Result.Utente;
                // When the returned user has no login name, the name typed in is used, trimmed as
                // it was sent, and that is also the name saved as LastLoggedUser.
                if (string.IsNullOrEmpty(utente.Login))
                    utente.Login = txtUtente.Text.Trim();
                utente.LastRequest = DateTime.Now;
                Instances.Instance.LoggedUser = utente;

                ApplicationPaths.CheckPaths();
                ApplicationSettings.Instance.LastLoggedUser = utente.Login;
                ApplicationSettings.Instance.LastIdCentro = centro.IdCentro;
                ApplicationSettings.SaveSettings();

                // Distinct shows each action once: actions [PASSWORDSCADUTA, PASSWORDSCADUTA,
                // LDAPOKWITHMESSAGE] give two boxes, and each LDAPOKWITHMESSAGE box uses the same
                // StatusMessage.
                foreach (PostLoginAction action in result.Actions.Distinct())
                    MessageBoxEx.Show(PostLoginMessage(action, result.StatusMessage), null, MessageBoxButton.OK, MessageBoxImage.Information);

                GotoPage(Pages.PAGE_STRATIFICAZIONE_RISCHIO_CV);
            }
            catch (ThrownException ex)
            {
                MessageBoxEx.ShowError(ex);
            }
            catch (Exception ex)
            {
                // Any other exception is wrapped in a ThrownException with a generic text, so
                // ShowError always receives a ThrownException.
                MessageBoxEx.ShowError(new ThrownException("Errore durante l'accesso", ex));
            }
        }

        private static string PostLoginMessage(PostLoginAction action, string message)
        {
            // An expired password gets a fixed text. LDAPOKWITHMESSAGE uses the service's message
            // and falls back to a fixed text when that message is blank. Every other action gets
            // the text about updating the user's data.
            switch (action)
            {
                case PostLoginAction.PASSWORDSCADUTA:
                    return "La password è scaduta: cambiarla al più presto.";
                case PostLoginAction.LDAPOKWITHMESSAGE:
                    return string.IsNullOrWhiteSpace(message) ? "Il dominio chiede di cambiare la password." : message;
                default:
                    return "I dati dell'utente devono essere aggiornati.";
            }
        }
    }
}
