/*
 * Code-behind for a page that searches patient records and opens a cardiovascular-risk window for
 * the selected one. On Loaded it registers a session-expiry handler, reads the local flag and the
 * plugin configuration, and then runs Init. When not local, Init checks, updates and loads the
 * remote plugin, then updates the database and builds the search filter with the registry field
 * settings. The search and clear buttons work on the shared FiltriRicerca and ListaAnagrafica
 * dependency properties, and the risk button reads Anagrafica.
 */
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls;
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.BaseClasses;
using SymeNix.StratificazioneRischioCV.Common;
using SymeNix.StratificazioneRischioCV.ServerManager.Componenti;
using SymeNix.FENLEVEL.Medici.ClientComponents.Utenti;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Collections.ObjectModel;

namespace SymeNix.StratificazioneRischioCV
{
    /// <summary>
    /// Interaction logic for PgStratificazioneRischioCV.xaml
    /// </summary>
    public partial class PgStratificazioneRischioCV : BasePage
    {
        /// <summary>
        /// Copied from LocalDataAccess.Local on load; when true, Init skips the whole plugin check,
        /// update and load sequence.
        /// </summary>
        private Boolean isLocal;
        /// <summary>
        /// Set to true only when AggiornaDatabase succeeds.
        /// </summary>
        private Boolean isInitOk;
        /// <summary>
        /// Created on load just before Init, which hands it to CheckPlugin, UpdatePlugin and
        /// LoadDLL, so it must be assigned first.
        /// </summary>
        private ConfigRemoteRun configRemoteRun;

        #region Construction

        /// <summary>
        /// The base page receives the shared RestManager; all other setup waits for the Loaded
        /// handler.
        /// </summary>
        public PgStratificazioneRischioCV(ContentNavigator contentNavigator)
            : base(contentNavigator, Instances.Instance.RestManager)
        {
            InitializeComponent();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Defaults to null until Init assigns a new instance, so the search and clear handlers
        /// dereference null if Init failed before that point; their catch blocks then report the
        /// exception.
        /// </summary>
        public static readonly DependencyProperty FiltriRicercaProperty =
            DependencyProperty.Register("FiltriRicerca", typeof(FiltriRicerca), typeof(PgStratificazioneRischioCV), new PropertyMetadata(null));

        /// <summary>
        /// Filtri di ricerca
        /// </summary>
        public FiltriRicerca FiltriRicerca
        {
            get { return (FiltriRicerca)GetValue(FiltriRicercaProperty); }
            set { SetValue(FiltriRicercaProperty, value); }
        }

        /// <summary>
        /// Null until the first search; each search replaces it with a new collection, while the
        /// clear button empties it in place.
        /// </summary>
        public static readonly DependencyProperty ListaAnagraficaProperty =
            DependencyProperty.Register("ListaAnagrafica", typeof(ObservableCollection<Anagrafica>), typeof(PgStratificazioneRischioCV), new PropertyMetadata(null));

        /// <summary>
        /// Lista degli Anagrafiche visualizzate
        /// </summary>
        public ObservableCollection<Anagrafica> ListaAnagrafica
        {
            get { return (ObservableCollection<Anagrafica>)GetValue(ListaAnagraficaProperty); }
            set { SetValue(ListaAnagraficaProperty, value); }
        }

        /// <summary>
        /// Read by the risk button; while null, that button does nothing.
        /// </summary>
        public static readonly DependencyProperty AnagraficaProperty =
            DependencyProperty.Register("Anagrafica", typeof(Anagrafica), typeof(PgStratificazioneRischioCV), new PropertyMetadata(null));

        /// <summary>
        /// Anagrafica selezionata
        /// </summary>
        public Anagrafica Anagrafica
        {
            get { return (Anagrafica)GetValue(AnagraficaProperty); }
            set { SetValue(AnagraficaProperty, value); }
        }

        #endregion Properties
        #region Event "handlers"
        /// <summary>
        /// ToList takes a snapshot, so the loop runs over a fixed list even if closing a window
        /// changes OpenWindows.
        /// </summary>
        void CloseAllWinEnterPassword(Boolean result)
        {
            Instances.Instance.WindowsContainer.OpenWindows.OfType<WinEnterPassword>().ToList().ForEach(
                x =>
                {
                    x.CloseWithResult(result);
                });
        }

        private void PgStratificazioneRischioCV_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // On expiry the auth check is removed while the password dialog is open, and it is
                // restored only if the user re-enters successfully.
                Instances.Instance.RestManager.OnSessionExpired += (ss, ee) =>
                {
                    Instances.Instance.RestManager.RemoveAuthCheck();

                    // A false result from the dialog is treated as a failed re-authentication.
                    if (!new WinEnterPassword(Instances.Instance.LoggedUser, false).ShowDialog(true))
                    {
	                    // Se esco in modo definitivo distruggo la DLL
                        if (Instances.Instance.LoggedUser.Logout && !Instances.Instance.unloaded)
                        {
                            StratificazioneRischioCVDataAccess.UnloadDLL();
                        }

                        // Tells RestManager whether the session was renewed.
                        ee.Result = false;


                        CloseAllWinEnterPassword(false);
                        // Closes the password windows first, then every window in the container.
                        Instances.Instance.WindowsContainer.CloseAllWindows();
                    }
                    else
                    {
                        ee.Result = true;

                        CloseAllWinEnterPassword(true);

                        Instances.Instance.RestManager.SetAuthCheck();
                    }

                };
                // Both values must be set before Init, which branches on isLocal and uses
                // configRemoteRun.
                isLocal = LocalDataAccess.Local;
                configRemoteRun = new ConfigRemoteRun();
                Init();
            }
            catch (Exception ex)
            {
                // Any setup exception is shown in full, and the page stays loaded.
                MessageBox.Show(ex.ToString(), Instances.Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        void Init()
        {
            try
            {
                // Every exit path below clears the cursor before it shows a message, so the wait
                // cursor does not stay on during a dialog.
                Mouse.OverrideCursor = Cursors.Wait;
                if (!isLocal)
                {
                    String Errore = "";
                    // The codes are strings. "0" triggers UpdatePlugin, whose code replaces
                    // checkOk; "1" goes on to LoadDLL; any other value stops. For example, check
                    // "0" then update "1" loads the DLL, while check "0" then update "2" shows the
                    // Errore set by UpdatePlugin.
                    var checkOk = StratificazioneRischioCVDataAccess.CheckPlugin(this.configRemoteRun);
                    if (checkOk == "0")
                    {
                        checkOk = StratificazioneRischioCVDataAccess.UpdatePlugin(this.configRemoteRun, out Errore);
                    }
                    if (checkOk == "1")
                    {
                        // Any code other than "1" returns before the database update and filter
                        // setup.
                        var loadOk = StratificazioneRischioCVDataAccess.LoadDLL(this.configRemoteRun, out Errore);
                        if (loadOk != "1")
                        {
                            Mouse.OverrideCursor = null;
                            MessageBox.Show(Errore, Instances.Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Hand);
                            return;
                        }
                    }
                    else
                    {
                        Mouse.OverrideCursor = null;
                        MessageBox.Show(Errore, Instances.Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                }

                // A failure here only shows a message and does not return: the filter and settings
                // are still loaded, and isInitOk stays false.
                EsitoOperazione<Boolean> esitoAggiorna = StratificazioneRischioCVDataAccess.AggiornaDatabase();
                if (esitoAggiorna.IsOK)
                {
                    Mouse.OverrideCursor = null;
                    isInitOk = true;
                }
                else
                {
                    Mouse.OverrideCursor = null;
                    MessageBox.Show("Errore AggiornaDatabase:" + Environment.NewLine + esitoAggiorna.Errore, Instances.Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Hand);
                }

                // Created whatever the database result; ListaCampiAnag is filled only when
                // GetImpostazioniAnagrafica succeeds.
                this.FiltriRicerca = new FiltriRicerca();

                var esito = StratificazioneRischioCVDataAccess.GetImpostazioniAnagrafica();
                if (esito.IsOK)
                {
                    FiltriRicerca.ListaCampiAnag = esito.Result;
                }
                else
                {
                    Mouse.OverrideCursor = null;
                    MessageBox.Show("Errore GetImpostazioniAnagrafica:" + Environment.NewLine + esito.Errore,
                      Instances.Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
            catch (Exception ex)
            {
                Mouse.OverrideCursor = null;
                MessageBox.Show("Errore in fase di inizializzazione:" + Environment.NewLine + ex.ToString(), Instances.Instance.ApplicationName, MessageBoxButton.OK,
                    MessageBoxImage.Hand);
            }
        }
        private void btnPulisciFiltri_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                e.Handled = true;
                // The chained assignment sets all four text filters to String.Empty, while the
                // nullable ones become null.
                this.FiltriRicerca.CodFiscale = this.FiltriRicerca.Cognome = this.FiltriRicerca.Nome = this.FiltriRicerca.Sesso = String.Empty;
                this.FiltriRicerca.IdRischioPaziente = null;
                this.FiltriRicerca.DDN = null;

                // The null check covers the state before any search, when no collection exists
                // yet.
                if (this.ListaAnagrafica != null && this.ListaAnagrafica.Count > 0)
                {
                    this.ListaAnagrafica.Clear();
                }
                // Moves focus back to the surname box so a new search can be typed right away.
                this.txtCognome.Focus();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void btnCerca_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            try
            {
                // A search needs both surname and name, or a tax code of exactly 16 characters, or
                // a risk id. For example, a surname with an empty name and a 15-character tax code
                // falls through to the message below.
                if ((!String.IsNullOrEmpty(this.FiltriRicerca.Cognome) &&
                    !String.IsNullOrEmpty(this.FiltriRicerca.Nome))
                    ||
                    (!String.IsNullOrEmpty(this.FiltriRicerca.CodFiscale) && this.FiltriRicerca.CodFiscale.Length == 16) || this.FiltriRicerca.IdRischioPaziente.HasValue)
                {
                    try
                    {
                        Mouse.OverrideCursor = Cursors.Wait;
                        // Refresh runs an empty delegate at Render priority, so the wait cursor
                        // and these controls repaint before the synchronous query blocks the UI
                        // thread.
                        this.gridContainer.Refresh();
                        this.btnRischioCardioVascolare.Refresh();
                        this.btnChiudi.Refresh();
                        // Overwrites any centre in the filter with the logged user's centre on
                        // every search.
                        FiltriRicerca.IdCentro = Instances.Instance.LoggedUser.IdCentro;
                        EsitoOperazione<System.Collections.Generic.List<Anagrafica>> esito = StratificazioneRischioCVDataAccess.GetListaAnagrafica(this.FiltriRicerca);
                        // The list is replaced before the result is checked, so it shows empty
                        // after an error or a null result.
                        this.ListaAnagrafica = new ObservableCollection<Anagrafica>();
                        if (esito != null)
                        {
                            if (!esito.IsOK)
                            {
                                MessageBox.Show("Errore GetListaAnagrafica:" + Environment.NewLine + esito.Errore,
                                Instances.Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Hand);
                            }
                            else if (esito.Result != null)
                            {
                                esito.Result.ForEach(l => this.ListaAnagrafica.Add(l));
                            }
                        }
                    }
                    finally
                    {
                        // Clears the cursor even when the query throws; the outer catch then
                        // reports the exception.
                        Mouse.OverrideCursor = null;
                    }
                }
                else
                {
                    MessageBox.Show("Per effettuare la ricerca inserire Cognome e Nome o il Codice Fiscale completo o il Rischio Paziente");
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show("Errore durante la ricerca dei pazienti:" + Environment.NewLine + ex.ToString(), Instances.Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void btnRischioCardioVascolare_Click(Object sender, RoutedEventArgs e)
        {
            try
            {
                if (Anagrafica == null) { return; }
                // Opened modally and owned by the main window.
                WinRischioCVPaziente win = new WinRischioCVPaziente(this.Anagrafica) { Owner = Application.Current.MainWindow };
                win.ShowDialog();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), Instances.Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }


        private void btnChiudi_Click(object sender, RoutedEventArgs e)
        {
            // The close button ends the whole application, not only this page.
            Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
            Application.Current.Shutdown();
        }

        #endregion
    }
}
