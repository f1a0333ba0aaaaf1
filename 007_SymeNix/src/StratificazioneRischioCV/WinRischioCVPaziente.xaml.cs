/*
 * Shows one patient's cardiovascular risk history. On load the window registers with the window
 * container, asks the data layer for the diabetes anamnesis to extend the title, and then loads
 * the risk assessments. The calculate button reloads the list with a request for a new
 * calculation. Each load rebuilds ListaSDRCValutazioni, and a warning lists the dates of entries
 * whose Score differs from VecchioScore. Closing removes the window from the container.
 */
using SymeNix.StratificazioneRischioCV.ServerManager.Componenti;
using static SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Instances;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Collections.ObjectModel;

namespace SymeNix.StratificazioneRischioCV
{
    /// <summary>
    /// Interaction logic for WinRischioCVPaziente.xaml
    /// </summary>
    public partial class WinRischioCVPaziente : Window
    {
        /// <summary>
        /// The patient given to the constructor, used for the title and for both data calls.
        /// </summary>
        private Anagrafica anagrafica;

        /// <summary>
        /// The selection handler reads this property to show its Alert; nothing in this class
        /// assigns it.
        /// </summary>
        public static readonly DependencyProperty SDRCValutazioniProperty = DependencyProperty.Register("SDRCValutazioni", typeof(SDRCValutazioni), typeof(WinRischioCVPaziente), new PropertyMetadata(null));
        public SDRCValutazioni SDRCValutazioni
        {
            get { return (SDRCValutazioni)GetValue(SDRCValutazioniProperty); }
            set { SetValue(SDRCValutazioniProperty, value); }
        }

        public static readonly DependencyProperty AnamnesiDiabetologicaProperty = DependencyProperty.Register("AnamnesiDiabetologica", typeof(AnamnesiDiabetologica), typeof(WinRischioCVPaziente), new PropertyMetadata(null));
        public AnamnesiDiabetologica AnamnesiDiabetologica
        {
            get { return (AnamnesiDiabetologica)GetValue(AnamnesiDiabetologicaProperty); }
            set { SetValue(AnamnesiDiabetologicaProperty, value); }
        }

        /// <summary>
        /// Replaced by a fresh collection on every load, so anything bound to it sees a new list
        /// rather than an appended one.
        /// </summary>
        public static readonly DependencyProperty ListaSDRCValutazioniProperty = DependencyProperty.Register("ListaSDRCValutazioni", typeof(ObservableCollection<SDRCValutazioni>), typeof(WinRischioCVPaziente), new PropertyMetadata(null));
        public ObservableCollection<SDRCValutazioni> ListaSDRCValutazioni
        {
            get { return (ObservableCollection<SDRCValutazioni>)GetValue(ListaSDRCValutazioniProperty); }
            set { SetValue(ListaSDRCValutazioniProperty, value); }
        }

        public WinRischioCVPaziente(Anagrafica _Anagrafica)
        {
            InitializeComponent();
            anagrafica = _Anagrafica;
            // {2:d} formats the birth date as a short date, and {3} is the age computed against
            // the current moment.
            Title = String.Format("Storico Rischio Cardio per {0} {1}, Data di nascita {2:d}, {3} anni", anagrafica.Cognome, anagrafica.Nome, anagrafica.DDN, anagrafica.GetEta(DateTime.Now));
        }



        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                // Registered here and removed again in Window_Closing.
                Instance.WindowsContainer.AddWindow(this);

                EsitoOperazione<AnamnesiDiabetologica> res = StratificazioneRischioCVDataAccess.GetTipoDiabete(anagrafica.IdAna);
                // A null result is skipped silently and an error result is only shown; in both
                // cases the risk list is still loaded afterwards.
                if (res != null)
                {
                    if (!res.IsOK)
                    {
                        MessageBox.Show("Errore Dettagli Paziente:" + Environment.NewLine + res.Errore, Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                    else
                    {
                        if (res.Result != null)
                        {
                            Title += String.Format(", {0}, Anni Diabete: {1}", res.Result.NomeDiabete, res.Result.AnniDiabete(DateTime.Now));
                        }
                    }
                }

                // Passing false loads the existing assessments without asking for a new
                // calculation.
                GetListaRischiPaziente(false);

            }
            catch (Exception ex)
            {
                MessageBox.Show("Errore in fase di caricamento dei rischi:" + Environment.NewLine + ex.ToString(), Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            finally
            {
                // Runs in finally so the wait cursor is cleared even when loading throws.
                Mouse.OverrideCursor = null;
            }
        }

        private void btnRicercaPazienti_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnCalcolaRischio_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                // Passing true asks the data layer to compute a new risk as part of the returned
                // list.
                GetListaRischiPaziente(true);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Errore in fase di caricamento dei rischi:" + Environment.NewLine + ex.ToString(), Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        private void GetListaRischiPaziente(bool nuovoRischio)
        {
            // Exceptions from the data call are not caught here; both callers catch them and show
            // a message.
            EsitoOperazione<List<SDRCValutazioni>> res = StratificazioneRischioCVDataAccess.GetListaRischiPaziente(this.anagrafica, Instance.LoggedUser, nuovoRischio);
            // The list is replaced before the result is checked, so a null or failed result leaves
            // the grid empty.
            ListaSDRCValutazioni = new ObservableCollection<SDRCValutazioni>();
            if (res != null)
            {
                if (!res.IsOK)
                {
                    MessageBox.Show("Errore Calcola Rischio:" + Environment.NewLine + res.Errore, Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                else
                {
                    if (res.Result != null)
                    {
                        string rd = "";
                        foreach (SDRCValutazioni sdre in res.Result)
                        {
                            // Dates are collected only for entries whose stored and current scores
                            // differ, each followed by "; ".
                            if (sdre.Score != sdre.VecchioScore)
                                rd += sdre.DataScore.ToShortDateString() + "; ";

                            ListaSDRCValutazioni.Add(sdre);
                        }
                        if (!String.IsNullOrEmpty(rd))
                        {
                            // Substring drops the trailing "; ", so two changed entries give "d1;
                            // d2; " trimmed to "d1; d2".
                            MessageBox.Show(String.Format("Attenzione: Rispetto allo Score di Rischio elaborato nelle date {0}, è stata riscontrata la modifica di alcuni valori utilizzati per la definizione dello score.\n\rIl rischio pertanto è stato ricalcolato con i dati attuali.", rd.Substring(0, rd.Length - 2)), Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                        // The first row is selected only after a new calculation that returned at
                        // least one entry.
                        if (nuovoRischio && res.Result.Count > 0)
                        {
                            dgListaRischi.SelectedIndex = 0;
                        }
                    }
                }
            }
        }

        private void dgListaRischi_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Shown only when a selected assessment exists and its Alert text is non-empty.
            if (SDRCValutazioni != null && !String.IsNullOrEmpty(SDRCValutazioni.Alert))
            {
                MessageBox.Show(SDRCValutazioni.Alert, Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                // Any exception from removal is swallowed, and the event is not cancelled, so
                // closing always proceeds.
                Instance.WindowsContainer.RemoveWindow(this);
            }
            catch (Exception)
            {

            }
        }
    }
}
