/*
 * Extends the WPF Calendar with single-date selection, optional default display bounds and a
 * DateDoubleClick event. The constructor hooks Loaded. The Loaded handler detaches itself and
 * fills DisplayDateStart from Instances.Instance.Paziente.DDN and DisplayDateEnd from today when
 * those bounds are unset and the matching flags allow. It then starts listening for double-clicks.
 * Errors in both handlers are shown through MessageBoxEx instead of being propagated.
 */
using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows;
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.MessageBox;
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Common;
using System.Windows.Input;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.CustomControls
{
    public class CalendarEx : Calendar
    {        
        #region DependencyProperty

        /// <summary>
        /// Off by default, so the start bound is filled only when this flag is set to true.
        /// </summary>
        public static readonly DependencyProperty SetDefaultDisplayStartDDNProperty = DependencyProperty.Register("SetDefaultDisplayStartDDN", typeof(bool), typeof(CalendarEx),
                                                                    new PropertyMetadata(false));

        /// <summary>
        /// On by default: unless it is turned off, an unset end bound becomes today.
        /// </summary>
        public static readonly DependencyProperty SetDefaultDisplayEndTodayProperty = DependencyProperty.Register("SetDefaultDisplayEndToday", typeof(bool), typeof(CalendarEx),
                                                                    new PropertyMetadata(true));
        #endregion DependencyProperty

        public event OnDateDoubleClickEventHandler DateDoubleClick;

        public bool SetDefaultDisplayStartDDN
        {
            get { return (bool)GetValue(SetDefaultDisplayStartDDNProperty); }
            set { SetValue(SetDefaultDisplayStartDDNProperty, value); }
        }

        public bool SetDefaultDisplayEndToday
        {
            get { return (bool)GetValue(SetDefaultDisplayEndTodayProperty); }
            set { SetValue(SetDefaultDisplayEndTodayProperty, value); }
        }

        public CalendarEx()
        {
            Loaded += new System.Windows.RoutedEventHandler(CalendarEx_Loaded);

            // Selection is limited to one date, and today's date is not highlighted.
            SelectionMode = CalendarSelectionMode.SingleDate;
            IsTodayHighlighted = false;
            
        }

        private void CalendarEx_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // Detaching first makes the defaults and the double-click hookup happen only once,
                // even if the control is removed from the visual tree, added back and loaded
                // again.
                Loaded -= new System.Windows.RoutedEventHandler(CalendarEx_Loaded);

                if (SetDefaultDisplayStartDDN) 
                {
                    // A start bound that is already set, for example in XAML, is kept; when
                    // Paziente is null, the start stays open.
                    if (!DisplayDateStart.HasValue && Instances.Instance.Paziente != null)
                    {
                        DisplayDateStart = Instances.Instance.Paziente.DDN;
                    }
                }

                if (SetDefaultDisplayEndToday)
                {
                    if (!DisplayDateEnd.HasValue)
                    {
                        DisplayDateEnd = DateTime.Today;
                    }
                }

                // Subscribed here rather than in the constructor, and only once, because this
                // handler has already detached itself.
                MouseDoubleClick += new MouseButtonEventHandler(CalendarEx_MouseDoubleClick);
            }
            catch (ThrownException ex)
            {
                MessageBoxEx.ShowError(ex);
            }
            catch (Exception ex)
            {
                // Exceptions of any other type are wrapped in a ThrownException that keeps the
                // message and the original as its inner exception, so ShowError always receives
                // that type.
                MessageBoxEx.ShowError(new ThrownException(ex.Message, ex));
            }
        }

        private void CalendarEx_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                if (e.OriginalSource is FrameworkElement)
                {
                    // VERIFICO SE C'è UNA DATA VALIDA
                    CalendarDayButton day = VisualTreeHelperEx.FindAnchestor<CalendarDayButton>((FrameworkElement)e.OriginalSource);
                    // The event is raised only for a day button bound to a DateTime that is not
                    // blacked out; double-clicks that yield no such button are ignored.
                    if (day != null && day.DataContext is DateTime && !day.IsBlackedOut)
                    {
                        // SCATENO L'EVENTO                        
                        if (DateDoubleClick != null)
                        {
                            DateDoubleClick(this, new DateDoubleClickEventArgs((DateTime)day.DataContext));
                        }
                    }
                }
            }
            catch (ThrownException ex)
            {
                MessageBoxEx.ShowError(ex);
            }
            catch (Exception ex)
            {
                MessageBoxEx.ShowError(new ThrownException(ex.Message, ex));
            }            
        }

    }

    /// <summary>
    /// Carries a nullable date, so a cleared selection can be passed to handlers as null.
    /// </summary>
    public class DateSelectedEventArgs : EventArgs
    {
        public DateTime? SelectedDate { get; set; }
        public DateSelectedEventArgs(DateTime? date)
        {
            SelectedDate = date;
        }
    }
}
