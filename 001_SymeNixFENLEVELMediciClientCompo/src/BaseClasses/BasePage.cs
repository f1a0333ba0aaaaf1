using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.CustomControls;
using System.Windows.Documents;
using System.Windows.Input;
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Common;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Anagrafica;
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.NotifyControl;
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Validation;
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.MessageBox;
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Properties;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.BaseClasses;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.BaseClasses
{
    public class BasePage : Page
    {
        #region Events Dispatch
        /// <summary>
        /// Backing field for the event below; OnReceiveChanges reads it directly to raise the
        /// event.
        /// </summary>
        private OnDispatchChangesEventHandler OnReceiveDispatchedChangesInternal;
        public event OnDispatchChangesEventHandler OnReceiveDispatchedChanges
        {
            // Lock-free add: combine with the delegate read, then swap it in only if the field
            // still holds that delegate. If another thread changed it meanwhile, retry with the
            // new value so no subscription is lost.
            add
            {
                OnDispatchChangesEventHandler h = this.OnReceiveDispatchedChangesInternal;
                OnDispatchChangesEventHandler wh;
                do
                {
                    wh = h;
                    OnDispatchChangesEventHandler nh = (OnDispatchChangesEventHandler)System.Delegate.Combine(wh, value);
                    h = System.Threading.Interlocked.CompareExchange<OnDispatchChangesEventHandler>(ref this.OnReceiveDispatchedChangesInternal, nh, wh);
                } while (h != wh);
            }
            // Same retry loop as add, so a concurrent add or remove is never overwritten.
            remove
            {
                OnDispatchChangesEventHandler h = this.OnReceiveDispatchedChangesInternal;
                OnDispatchChangesEventHandler wh;
                do
                {
                    wh = h;
                    OnDispatchChangesEventHandler nh = (OnDispatchChangesEventHandler)System.Delegate.Remove(wh, value);
                    h = System.Threading.Interlocked.CompareExchange<OnDispatchChangesEventHandler>(ref this.OnReceiveDispatchedChangesInternal, nh, wh);
                } while (h != wh);
            }
        }
        #endregion

        #region Properties

        #region ContentNavigator
        /// <summary>
        /// permette la navigazione tra le varie pagine
        /// </summary>
        public ContentNavigator ContentNavigator { get; set; }
        #endregion

        #region RestManager
        /// <summary>
        /// permette la connessione al Server rimoto
        /// </summary>
        public RestManager RestManager { get; set; }
        #endregion

        #region RequestPrint
        /// <summary>
        /// Evento lanciato a seguito della pressione del pulsante STAMPA
        /// </summary>
        public ICommand RequestPrint
        {
            get;
            set;
        }
        #endregion

        #region MainFrame
        /// <summary>
        /// Uses the CanScroll callback so that setting MainFrame after CanScroll was turned off
        /// still binds the height.
        /// </summary>
        public static readonly DependencyProperty MainFrameProperty = DependencyProperty.Register("MainFrame",
           typeof(SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.CustomControls.MainFrame),
           typeof(BasePage), new PropertyMetadata(new PropertyChangedCallback(CanScrollCallback)));
        /// <summary>
        /// ottiene oppure imposta la finestra principale, mi serve per impostare l'altezza della pagina come quella della finestra principale
        /// </summary>
        public SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.CustomControls.MainFrame MainFrame
        {
            get { return (SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.CustomControls.MainFrame)GetValue(MainFrameProperty); }
            set { SetValue(MainFrameProperty, value); }
        }
        #endregion

        #region ToolBarItem
        /// <summary>
        /// dependency property usata per specificare i blocchi aggiuntivi da aggiungere alla toolbar di questa pagina
        /// i blocchi messi qui vengono mostrati DOPO che sono stati aggiornati
        /// se si vuole mostrare un nuovo blocco uscire da qui e rientrare per fare si che il blocco venga visualizzato
        /// </summary>
        public static readonly DependencyProperty ToolBarItemProperty =
            DependencyProperty.Register("ToolBarItem", typeof(ObservableCollection<FrameworkElement>),
            typeof(BasePage), new UIPropertyMetadata(null));
        /// <summary>
        /// dependency property usata per specificare i blocchi aggiuntivi da aggiungere alla toolbar di questa pagina
        /// </summary>
        public ObservableCollection<FrameworkElement> ToolBarItem
        {
            get { return (ObservableCollection<FrameworkElement>)GetValue(ToolBarItemProperty); }
            set { SetValue(ToolBarItemProperty, value); }
        }
        #endregion

        #region ConfigurationPanel
        /// <summary>
        /// rappresenta il pannello di configurazione di una pagina, se null viene nascosto
        /// </summary>
        public static readonly DependencyProperty ConfigurationPanelProperty =
            DependencyProperty.Register("ConfigurationPanel", typeof(FrameworkElement), typeof(BasePage), new PropertyMetadata(null));
        /// <summary>
        /// rappresenta il pannello di configurazione di una pagina, se null viene nascosto
        /// </summary>
        public FrameworkElement ConfigurationPanel
        {
            get { return (FrameworkElement)GetValue(ConfigurationPanelProperty); }
            set { SetValue(ConfigurationPanelProperty, value); }
        }
        #endregion

        #region Paziente
        /// <summary>
        /// Paziente principale attualmente caricato in un'anagrafica
        /// </summary>
        public static readonly DependencyProperty PazienteProperty =
            DependencyProperty.Register("Paziente", typeof(AnagraficaDinamica), typeof(BasePage), new PropertyMetadata(null));
        public AnagraficaDinamica Paziente
        {
            get { return (AnagraficaDinamica)GetValue(PazienteProperty); }
            set { SetValue(PazienteProperty, value); }
        }
        #endregion

        #region CanScroll
        /// <summary>
        /// Defaults to true, so the height binding is only applied once a page turns this off.
        /// </summary>
        public static readonly DependencyProperty CanScrollProperty = DependencyProperty.Register("CanScroll",
          typeof(bool),
          typeof(BasePage),
          new PropertyMetadata(true, new PropertyChangedCallback(CanScrollCallback)));
        public bool CanScroll
        {
            get { return (bool)GetValue(CanScrollProperty); }
            set { SetValue(CanScrollProperty, value); }
        }
        /// <summary>
        /// With CanScroll off and a MainFrame known, the page height follows the main frame's
        /// ActualHeight, so scrolling happens inside the page rather than by growing it. In every
        /// other case the height binding is removed.
        /// </summary>
        private static void CanScrollCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BasePage page = d as BasePage;
            if (page == null)
                return;
            else if (!page.CanScroll == true && page.MainFrame != null)
                BindingOperations.SetBinding(page, HeightProperty, new Binding { Path = new PropertyPath("ActualHeight"), Source = page.MainFrame });

            else if (page != null)
                BindingOperations.ClearBinding(page, HeightProperty);
        }
        #endregion
        #endregion

        public bool ProprietaDelDato;
        /// <summary>
        /// Every page shares the current patient held by Instances.Instance. The binding is one-way
        /// by default, so assigning Paziente locally replaces it and the page stops following the
        /// shared patient.
        /// </summary>
        public BasePage()
            : base()
        {
            BindingOperations.SetBinding(this, BasePage.PazienteProperty, new Binding { Source = Instances.Instance, Path = new PropertyPath("Paziente") });
        }
        /// <summary>
        /// inizializza la pagina obbligando l'utente a passare il content navigator
        /// </summary>
        /// <param name="contentNavigator">permette di navigare tra le varie pagine</param>
        public BasePage(ContentNavigator contentNavigator,
            RestManager restManager)
            : this()
        {
            // Only this constructor creates the toolbar collection, sets the configuration panel
            // and hooks the load, unload and wheel handlers. The parameterless one only binds
            // Paziente.
            try
            {
                ToolBarItem = new ObservableCollection<FrameworkElement>();
                ContentNavigator = contentNavigator;
                // Starts as an empty element rather than null.
                this.ConfigurationPanel = new FrameworkElement();
                RestManager = restManager;
                this.Loaded += new RoutedEventHandler(BasePage_Loaded);
                this.Unloaded += new RoutedEventHandler(BasePage_Unloaded);
                this.PreviewMouseWheel += new MouseWheelEventHandler(BasePage_PreviewMouseWheel);
            }
            catch (ThrownException)
            {
                // Already wrapped exceptions pass through unchanged. Any other exception is
                // wrapped with the page name and the two arguments.
                throw;
            }
            catch (Exception ex)
            {
                throw new ThrownException(string.Format("Errore durante l'inizializzazione della pagina {0}", this.Name), ex,
                    new { ContentNavigator = contentNavigator, RestManager = restManager });
            }
        }

        /// <summary>
        /// PreviewMouseWheel tunnels, so the page sees the wheel before inner controls do. It hands
        /// the scroll to the nearest ScrollViewer that can still move in that direction.
        /// </summary>
        void BasePage_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            try
            {
                DependencyObject dependecyObject = Mouse.DirectlyOver as DependencyObject;
                // Over text Runs the wheel is left entirely to the text control.
                if (dependecyObject is Run)//se ci troviamo all'interno di un componente di testo allora esci
                    return;//non facciamo nulla

                // No enclosing ScrollViewer means the wheel is left to the default handling.
                ScrollViewer scrollViewer = VisualTreeHelperEx.FindAnchestor<ScrollViewer>(dependecyObject);
                if (scrollViewer == null)
                    return;

                ScrollViewer previousScrollViewer = VisualTreeHelperEx.FindAnchestor<ScrollViewer>(scrollViewer.Parent as UIElement);
                //rotella del mouse di solito positiva su, negativa giù
                if (e.Delta < 0)
                {
                    // Scrolling down: while the current viewer is at its bottom (for example
                    // VerticalOffset 300 of ScrollableHeight 300), climb to the outer one. The
                    // last viewer found moves 20 pixels even if it is also at its end.
                    while (scrollViewer.ScrollableHeight == scrollViewer.VerticalOffset && previousScrollViewer != null)//se non la si può + scrollare
                    {
                        scrollViewer = previousScrollViewer;
                        previousScrollViewer = VisualTreeHelperEx.FindAnchestor<ScrollViewer>(scrollViewer.Parent as UIElement);
                    }
                    scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset + 20);
                    return;
                }
                // A Delta of zero also lands here. Scrolling up climbs while the viewer is at its
                // top, then moves up 20 pixels.
                while (scrollViewer.VerticalOffset == 0 && previousScrollViewer != null)//se non la si può + scrollare
                {
                    scrollViewer = previousScrollViewer;
                    previousScrollViewer = VisualTreeHelperEx.FindAnchestor<ScrollViewer>(scrollViewer.Parent as UIElement);
                }
                scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - 20);
            }
            catch (Exception ex)
            {
                // Scrolling failures are shown as a notification instead of propagating from an
                // input event.
                ShowNotify("Errore di Scolling", ex.ToString(), NotifyMessage.IconTypes.Error);
            }
        }

        /// <summary>
        /// metodo lanciato quando la pagina viene scaricata
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BasePage_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Removes itself, so the navigator is told only on the first unload of this
                // instance.
                this.Unloaded -= new RoutedEventHandler(BasePage_Unloaded);
                ContentNavigator.RemoveHandler(this);//quando la pagina viene scaricata lo notifico ai listener, in questo modo se torno indietro la pagina verrà ricaricata 
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ThrownException(string.Format("Errore durante l'unload della pagina {0}", this.Name), ex);
            }
        }

        /// <summary>
        /// metodo lanciato quando la pagina si carica, nel caso ci sia una flatscrollviewer che la contiene la riporto su
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BasePage_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Removes itself, so the scroll to top happens only the first time this instance
                // is loaded.
                this.Loaded -= new RoutedEventHandler(BasePage_Loaded);
                // A page shown inside a FlatScrollViewer starts at the top rather than at the
                // previous page's offset.
                FlatScrollViewer control = VisualTreeHelperEx.FindAnchestor<FlatScrollViewer>(this);//se siamo in una flatscrollviewer ne ottengo il riferimento
                if (control != null)
                    control.ScrollToTop();
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ThrownException(string.Format("Errore durante l'unload della pagina {0}", this.Name), ex);
            }
        }

        /// <summary>
        /// metodo usato per navigare tra le varie pagine
        /// </summary>
        /// <param name="DestinationPage">pagina di destinazione, la sorgente è data dalla pagina attualmente visualizzata</param>
        /// <param name="LeftPage">parametro solo per aree a 2 colonne, indica quale pagina mostrare nell'area sx</param>
        /// <param name="RightPage">parametro solo per aree a 2 colonne, indica quale pagina mostrare nell'area dx</param>
        protected void GotoPage(Pages DestinationPage, Pages LeftPage = Pages.EMPTY_PAGE, Pages RightPage = Pages.EMPTY_PAGE)
        {
            // The navigator receives this page as the source. Left and right pages stay EMPTY_PAGE
            // unless a two-column area is targeted.
            ContentNavigator.GotoPage(this, DestinationPage, LeftPage, RightPage);
        }

        #region Validation
        /// <summary>
        /// esegue la validazione del Control passato a parametro e dei suoi children
        /// </summary>
        /// <param name="ShowMessage">indica se mostrare o meno il messaggio dei controlli falliti</param>
        /// <returns>true se la validazione è andata a buon fine, false altrimenti</returns>
        protected bool Validate(DependencyObject Control, bool ShowMessage = true)
        {
            // Lists at most three errors, then the count of the rest. For example, five errors
            // show three lines and NOTIFY_N_ERRORI with 2. With ShowMessage false the result is
            // only returned.
            List<string> errors = ValidationBehaviour.Validate(Control);
            if (errors.Count > 0)
            {
                if (ShowMessage)
                {
                    StringBuilder strError = new StringBuilder();
                    strError.AppendLine(Properties.Resources.NOTIFY_NO_OPERAZIONE_ESEGUITA);
                    strError.AppendLine(Properties.Resources.NOTIFY_ERRORI_VALIDAZIONE);
                    strError.AppendLine("");
                    for (int i = 0; i < errors.Count && i < 3; i++)//mostriamo massimo 3 errori
                        strError.AppendLine("- " + errors[i]);
                    if (errors.Count > 3)
                    {
                        strError.AppendLine("");
                        strError.AppendLine(string.Format(Properties.Resources.NOTIFY_N_ERRORI, (errors.Count - 3)));
                    }
                    SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.MessageBox.MessageBoxEx.Show(strError.ToString(), Properties.Resources.ATTENZIONE, MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            // True only when no control reported an error.
            return errors.Count == 0;
        }
        /// <summary>
        /// Rimuove tutti gli adorner all'interno della pagina
        /// </summary>
        protected void ClearValidateAdorner()
        {
            ValidationBehaviour.ClearValidateAdorner(this);
        }
        /// <summary>
        /// esegue la validazione di ogni controllo che specifica ValidationBehaviour
        /// </summary>
        /// <param name="ShowMessage">indica se mostrare o meno il messaggio dei controlli falliti</param>
        /// <returns>true se la validazione è andata a buon fine, false altrimenti</returns>
        protected bool Validate(bool ShowMessage = true)
        {
            // Same as the overload above, applied to the whole page.
            List<string> errors = ValidationBehaviour.Validate(this);
            if (errors.Count > 0)
            {
                if (ShowMessage)
                {
                    StringBuilder strError = new StringBuilder();
                    strError.AppendLine(Properties.Resources.NOTIFY_NO_OPERAZIONE_ESEGUITA);
                    strError.AppendLine(Properties.Resources.NOTIFY_ERRORI_VALIDAZIONE);
                    strError.AppendLine("");
                    for (int i = 0; i < errors.Count && i < 3; i++)//mostriamo massimo 3 errori
                        strError.AppendLine("- " + errors[i]);
                    if (errors.Count > 3)
                    {
                        strError.AppendLine("");
                        strError.AppendLine(string.Format(Properties.Resources.NOTIFY_N_ERRORI, (errors.Count - 3)));
                    }
                    MessageBoxEx.Show(strError.ToString(), Properties.Resources.ATTENZIONE, MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            return errors.Count == 0;
        }

        /// <summary>
        /// Rimuove tutti gli adorner all'interno Obiect passato a parametro
        /// </summary>
        protected void ClearValidateAdorner(DependencyObject Control)
        {
            ValidationBehaviour.ClearValidateAdorner(Control);
        }
        #endregion
        public void OnReceiveChanges(object sender, DispatchChangesEventArgs e)
        {
            // Copied to a local so a handler removed between the null check and the call cannot
            // leave a null delegate to invoke.
            OnDispatchChangesEventHandler localHandler = this.OnReceiveDispatchedChangesInternal;
            if (localHandler != null)
                localHandler(sender, e);
        }

        public void ShowNotify(string Titolo, string Message, NotifyMessage.IconTypes Icon = NotifyMessage.IconTypes.Information)
        {
            // Does nothing when no notify area is registered.
            if (Instances.Instance.NotifyArea != null)
                Instances.Instance.NotifyArea.ShowMessage(Titolo, Message, Icon);
        }

        /// <summary>
        /// Shifts the point by the enclosing FlatScrollViewer's offsets before opening the shared
        /// property popup. For example, Y 500 with a vertical offset of 200 becomes 300. Does
        /// nothing when no popup is registered.
        /// </summary>
        public void ShowProprietaDelDato(string titolo, BaseModel baseModel, System.Windows.Point drawPoint, bool isOpen)
        {
            FlatScrollViewer flat = VisualTreeHelperEx.FindAnchestor<FlatScrollViewer>(this);
            if (flat != null)
            {
                drawPoint.Y -= flat.VerticalOffset;
                drawPoint.X -= flat.HorizontalOffset;
            }
            if (Instances.Instance.PopUpPropieta != null)
                Instances.Instance.PopUpPropieta.ShowPopUp(titolo, baseModel, drawPoint, isOpen);
        }
    }
}
