/*
 * Adds a ViewMode dependency property of type ControlSize to BasePage and raises OnViewModeChanged
 * when its value changes. The event lives in a private delegate field whose add and remove
 * accessors update it with a compare-and-swap loop, so handlers subscribed at the same time from
 * several threads are not lost. The static property-changed callback reads that field and invokes
 * it with the page as sender. Both constructors only forward to BasePage.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.BaseClasses
{
    /// <summary>
    /// Rappresenta una pagina in grado di supportare due size: Normal o Custom
    /// </summary>
    public class TwoSizeBasePage : BasePage
    {
        #region eventi

        /// <summary>
        /// Backing field for OnViewModeChanged, read directly by ViewModePropertyChanged; null
        /// while nobody is subscribed.
        /// </summary>
        private RoutedEventHandler OnViewModeChangedInternal;
        /// <summary>
        /// evento lanciato quando viene modificata la ViewMode della pagina
        /// </summary>
        public event RoutedEventHandler OnViewModeChanged
        {
            add
            {
                RoutedEventHandler h = this.OnViewModeChangedInternal;
                RoutedEventHandler wh;
                // Repeats until CompareExchange finds the field still holding the snapshot wh; if
                // another thread changed it meanwhile, h receives the newer list and the combine
                // is redone on it.
                do
                {
                    wh = h;
                    RoutedEventHandler nh = (RoutedEventHandler)System.Delegate.Combine(wh, value);
                    h = System.Threading.Interlocked.CompareExchange<RoutedEventHandler>(ref this.OnViewModeChangedInternal, nh, wh);
                } while (h != wh);
            }
            remove
            {
                RoutedEventHandler h = this.OnViewModeChangedInternal;
                RoutedEventHandler wh;
                do
                {
                    wh = h;
                    // Delegate.Remove leaves the list unchanged when value is not subscribed and
                    // yields null once the last handler goes.
                    RoutedEventHandler nh = (RoutedEventHandler)System.Delegate.Remove(wh, value);
                    h = System.Threading.Interlocked.CompareExchange<RoutedEventHandler>(ref this.OnViewModeChangedInternal, nh, wh);
                } while (h != wh);
            }
        }

        #endregion

        #region ViewModeProperty
        public static readonly DependencyProperty ViewModeProperty = DependencyProperty.Register("ViewMode",
                         typeof(ControlSize),
                         typeof(TwoSizeBasePage),
                         new PropertyMetadata(ViewModePropertyChanged));

        public ControlSize ViewMode
        {
            get { return (ControlSize)GetValue(ViewModeProperty); }
            set { SetValue(ViewModeProperty, value); }
        }

        public static void ViewModePropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs eventArgs)
        {
            TwoSizeBasePage control = dependencyObject as TwoSizeBasePage;
            // Handlers run synchronously on the thread that set ViewMode, with an empty
            // RoutedEventArgs.
            if (control != null && control.OnViewModeChangedInternal != null)//se qualcuno sta ascoltando l'evento
                control.OnViewModeChangedInternal(dependencyObject, new RoutedEventArgs());
        }
        #endregion
        /// <summary>
        /// inizializza la pagina
        /// </summary>
        public TwoSizeBasePage()
            : base()
        {
        }

        /// <summary>
        /// inizializza la pagina obbligando l'utente a passare il content navigator
        /// </summary>
        /// <param name="contentNavigator">permette di navigare tra le varie pagine</param>
        public TwoSizeBasePage(ContentNavigator contentNavigator, RestManager restManager)
            : base(contentNavigator, restManager)
        { }
    }
}
