using System;
using System.Windows;
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls;
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.BaseClasses;
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.MessageBox;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Utenti;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.Utenti
{
    /// <summary>
    /// Base non generica di WinEnterPassword, perché la radice di un file XAML non può essere un tipo generico.
    /// </summary>
    public class WinEnterPasswordBase : BaseStandardWindow<UtenteLogin, bool>
    {
        public WinEnterPasswordBase() { }

        public WinEnterPasswordBase(UtenteLogin utente) : base(utente) { }
    }

    /// <summary>
    /// Chiede di nuovo la password dell'utente collegato, dopo un'ora di inattività o alla scadenza della
    /// sessione. ShowDialog restituisce true se la sessione è rinnovata; false se l'utente esce, e allora
    /// l'utente è segnato come uscito (Logout).
    /// </summary>
    public partial class WinEnterPassword : WinEnterPasswordBase
    {
        public WinEnterPassword(UtenteLogin utente, bool inattivita)
            : base(utente)
        {
            InitializeComponent();
            txtMessaggio.Text = inattivita
                ? "Nessuna attività da un'ora: inserire di nuovo la password per continuare."
                : "La sessione è scaduta: inserire di nuovo la password per continuare.";
            txtUtente.Text = utente.Login;
            OnEscCommand += (s, e) => Esci();
        }

        /// <summary>
        /// Chiude la finestra, se è ancora aperta, con il risultato dato.
        /// </summary>
        public void CloseWithResult(bool result)
        {
            OutputParameter = result;
            if (IsLoaded)
                Close();
        }

        private void BtnContinua_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                UtenteLogin utente = InputParameter;
                int idCentro = utente.IdCentro ?? 0;
                if (!UtentiDataAccess.VerificaPassword(utente.Login, txtPassword.Password, idCentro, null))
                {
                    MessageBoxEx.ShowError(new ThrownException(nameof(LoginExceptionCodeEnum.PasswordErrata), new LoginException(nameof(LoginExceptionCodeEnum.PasswordErrata))));
                    txtPassword.Clear();
                    return;
                }
                // A new login renews the session token; the user's own data stay as they are.
                if (!LocalDataAccess.Local)
                {
                    UtenteLogin rinnovato = UtentiDataAccess.Login(utente.Login, txtPassword.Password, idCentro, null).Result.Utente;
                    utente.OAuth = rinnovato.OAuth;
                }
                utente.LastRequest = DateTime.Now;
                utente.Logout = false;
                CloseWithResult(true);
            }
            catch (ThrownException ex)
            {
                MessageBoxEx.ShowError(ex);
            }
            catch (Exception ex)
            {
                MessageBoxEx.ShowError(new ThrownException("Errore durante la verifica della password", ex));
            }
        }

        private void BtnEsci_Click(object sender, RoutedEventArgs e)
        {
            Esci();
        }

        private void Esci()
        {
            InputParameter.Logout = true;
            CloseWithResult(false);
        }
    }
}
