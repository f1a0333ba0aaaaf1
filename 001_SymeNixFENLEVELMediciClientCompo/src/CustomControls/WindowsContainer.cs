/*
 * Hosts in-app windows on a template canvas and tracks every open window so the application cannot
 * exit while any remain. Standard windows go into one list and drive the container's visibility:
 * the first one added shows the control and fades the canvas in, and removing the last fades it
 * out and then collapses it. Other Window instances go into a second list that only counts toward
 * blocking the main window's close and is emptied by CloseAllWindows. The template must be applied
 * before a standard window is added, since it supplies the canvas used for fading and centering.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.BaseClasses;
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Common;
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.NotifyControl;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.CustomControls
{
    [TemplatePart(Name = "PART_OpacityBorder", Type = typeof(Border))]
    [TemplatePart(Name = "PART_ContentCanvas", Type = typeof(Canvas))]
    public class WindowsContainer : ContentControl
    {
        #region DEPENDENCY PROPERTY
        public static readonly DependencyProperty MaskBackgroundProperty = DependencyProperty.Register("MaskBackground", typeof(Brush), typeof(WindowsContainer), new PropertyMetadata(Brushes.Black));
        public static readonly DependencyProperty MaskOpacityProperty = DependencyProperty.Register("MaskOpacity", typeof(double),typeof(WindowsContainer), new PropertyMetadata(0.6));
        #endregion

        #region FIELDS
        /// <summary>
        /// Standard windows hosted on the canvas; whether this list is empty decides if the
        /// container is shown.
        /// </summary>
        private readonly List<BaseStandardWindow> m_OpenWindows = new List<BaseStandardWindow>();
        /// <summary>
        /// Windows registered through AddWindow(Window); they never affect visibility, only the
        /// closing check and CloseAllWindows.
        /// </summary>
        private readonly List<Window> m_OpenOtherWindows = new List<Window>(); 
        #endregion

        #region PROPERTIES
        /// <summary>
        /// OpenWindows
        /// </summary>
        public List<BaseStandardWindow> OpenWindows
        {
            get { return m_OpenWindows; }
        }

        /// <summary>
        /// OpenOtherWindows
        /// </summary>
        public List<Window> OpenOtherWindows
        {
            get { return m_OpenOtherWindows ; }
        }

        /// <summary>
        /// Background
        /// </summary>
        public Brush MaskBackground
        {
            get { return (Brush)GetValue(MaskBackgroundProperty); }
            set { SetValue(MaskBackgroundProperty, value); }
        }

        /// <summary>
        /// MaskOpacity
        /// </summary>
        public double MaskOpacity
        {
            get { return (double) GetValue(MaskOpacityProperty); }
            set { SetValue(MaskOpacityProperty, value); }
        } 
        #endregion

        #region .CTORS
        static WindowsContainer()
        {
            // Points the default style key at this type, so the theme style for WindowsContainer
            // supplies the template holding the named parts.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(WindowsContainer), new FrameworkPropertyMetadata(typeof(WindowsContainer)));
        }
        #endregion

        #region METHODS
        private Canvas m_MainCanvas;

        /// <summary>
        /// Called when [apply template].
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Starts hidden; adding the first standard window makes it visible again.
            Visibility = Visibility.Collapsed;
            // The cast gives null if the template has no Canvas part with this name.
            m_MainCanvas = (this.GetTemplateChild("PART_ContentCanvas") as Canvas);

            //blocco la chiusura dell'app se ci sono finestre aperte
            if (!DesignerProperties.GetIsInDesignMode(this))
                Application.Current.MainWindow.Closing += MainWindow_Closing;
        }

        /// <summary>
        /// While either list holds a window, cancels the main window's close and shows a warning in
        /// the notify area; once both are empty it unsubscribes itself and lets the close go ahead.
        /// </summary>
        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            if (m_OpenWindows.Count > 0 || m_OpenOtherWindows.Count>0)
            {
                  Instances.Instance.NotifyArea.ShowMessage(
                               ConfigurationManager.AppSettings["ApplicationName"],
                               "Prima di chiudere l'applicazione è necessario chiudere tutte le finestre",
                               NotifyMessage.IconTypes.Warning);
                   e.Cancel = true;
            }
            else
            {
                //tolgo la gestione
                Application.Current.MainWindow.Closing -= MainWindow_Closing;
            }  
        }

        /// <summary>
        /// AddWindow
        /// </summary>
        /// <param name="window"></param>
        public void AddWindow(Window window)
        {
            m_OpenOtherWindows.Add(window);
        }

        /// <summary>
        /// RemoveWindow
        /// </summary>
        /// <param name="window"></param>
        public void RemoveWindow(Window window)
        {
            if (m_OpenOtherWindows.Contains(window))
                m_OpenOtherWindows.Remove(window);
        }
        /// <summary>
        /// Adds the window.
        /// </summary>
        /// <param name="Window">The window.</param>
        public void AddWindow(BaseStandardWindow Window)
        {
            m_OpenWindows.Add(Window);

                // Make control visible when first window opens
            if (Visibility != Visibility.Visible)
            {
                    // Only the step from hidden to visible shows the control and fades the canvas
                    // in; later additions just join the list.
                    Visibility = Visibility.Visible;
                    m_MainCanvas.FadeIn(Instances.Instance.FadeDuration);
            }       
        }

        /// <summary>
        /// Removes the window.
        /// </summary>
        /// <param name="Window">The window.</param>
        public void RemoveWindow(BaseStandardWindow Window)
        {
            m_OpenWindows.Remove(Window);
            // If that was last open window, collapse/fade out
            // this ChildWindow ContentControl
            if (m_OpenWindows.Count == 0)
            {
                // Collapsing waits for the fade-out callback, so the canvas stays visible while it
                // fades.
                m_MainCanvas.FadeOut(Instances.Instance.FadeDuration, () => { Visibility = Visibility.Collapsed; });
            }
        }
        /// <summary>
        /// Window_Loaded is called when the new window is loaded and its size can be retrieved.
        /// It centers the new window on the container canvas.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Only standard windows are positioned; any other sender only gets the cursor reset
            // below.
            BaseStandardWindow window = sender as BaseStandardWindow;
            if (window != null)
            {
                //Center window
                Canvas.SetLeft(window, (m_MainCanvas.ActualWidth - window.ActualWidth) / 2);
                // Uses actual sizes, known only once the window has loaded: a 1000x800 canvas and
                // a 400x300 window give left 300 and top 250. The handler then detaches itself, so
                // centering runs once per window.
                Canvas.SetTop(window, (m_MainCanvas.ActualHeight - window.ActualHeight) / 2);
                //Remove Loaded Event Handler
                window.Loaded -= Window_Loaded;
            }
            // Clears any cursor override on every call, whatever the sender.
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Closes standard windows with Close(true) over a copy of the list, so the list may change
        /// while they close, then other windows from the last index down, so indices stay valid if
        /// closing removes entries.
        /// </summary>
        public void CloseAllWindows()
        {
            //chiudo tutti gli Window standard
            m_OpenWindows.ToList().ForEach(win => { win.Close(true); });
            //chiudo tutti gli Window custom
            int counter = m_OpenOtherWindows.Count;
            for (int i = counter - 1; i >= 0; i--)
            {
                m_OpenOtherWindows[i].Close(); 
            }
            // Collapses at once, with no fade, when no standard windows remain.
            if (m_OpenWindows.Count == 0 )
                this.Visibility = Visibility.Collapsed;
        }
        #endregion
    }
}
