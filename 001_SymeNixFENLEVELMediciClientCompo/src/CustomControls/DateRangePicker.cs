/*
 * A templated WPF control that edits a DateRange through two text boxes and a popup holding a
 * start calendar and an end calendar. OnApplyTemplate fetches the named template parts and wires
 * them to handlers that copy dates between the Range object, the calendars and the text boxes.
 * Text1 and Text2 are rebuilt from Range and DateFormat whenever DateFormat changes or the current
 * Range raises PropertyChanged. Writes to Range.Minimum and Range.Maximum therefore flow back to
 * the text. Confirming from the popup, or leaving a text box with a valid pair of dates, updates
 * the existing Range in place and then raises OnDateRangeSelected.
 */
namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.CustomControls
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media;
    using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.MessageBox;
    using SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions;
    using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Common;

    /// <summary>
    /// Logica di interazione per un picker con due controlli calendario.
    /// </summary>
    [TemplatePart(Name = "PART_Button", Type = typeof(Button))]
    [TemplatePart(Name = "PART_ButtonAnnulla", Type = typeof(Button))]
    [TemplatePart(Name = "PART_ButtonApplica", Type = typeof(Button))]
    [TemplatePart(Name = "PART_TextBox1", Type = typeof(TextBox))]
    [TemplatePart(Name = "PART_TextBox2", Type = typeof(TextBox))]
    [TemplatePart(Name = "PART_Border", Type = typeof(Border))]
    [TemplatePart(Name = "PART_CalendarEnd", Type = typeof(Calendar))]
    [TemplatePart(Name = "PART_CalendarStart", Type = typeof(Calendar))]
    [TemplatePart(Name = "PART_Popup", Type = typeof(Popup))]
    public class DateRangePicker : Control
    {
        #region Dependency Properties

        /// <summary>
        /// Formato della data (es. "ddMMyyyy").
        /// </summary>
        public static readonly DependencyProperty DateFormatProperty = DependencyProperty.Register(
            "DateFormat",
            typeof(string),
            typeof(DateRangePicker),
            new PropertyMetadata(RefreshTextCallback));

        /// <summary>
        /// Flag per mostrare o meno le TextBox.
        /// </summary>
        public static readonly DependencyProperty DateRangeTextVisibilityProperty = DependencyProperty.Register(
            "DateRangeTextVisibility",
            typeof(Visibility),
            typeof(DateRangePicker),
            new PropertyMetadata(RangeCallback));

        /// <summary>
        /// Dependency Property per il range di date selezionate.
        /// </summary>
        public static readonly DependencyProperty RangeProperty = DependencyProperty.Register(
            "Range",
            typeof(DateRange),
            typeof(DateRangePicker),
            new PropertyMetadata(RangeCallback));

        /// <summary>
        /// Data iniziale del range che viene mostrata dopo aver aperto il popup.
        /// </summary>
        public static readonly DependencyProperty SetDefaultDisplayStartDDNProperty = DependencyProperty.Register(
            "SetDefaultDisplayStartDDN",
            typeof(bool),
            typeof(DateRangePicker),
            new PropertyMetadata(false));

        /// <summary>
        /// Valore della prima textbox (inizio).
        /// </summary>
        public static readonly DependencyProperty Text1Property = DependencyProperty.Register(
            "Text1",
            typeof(string),
            typeof(DateRangePicker),
            new PropertyMetadata((PropertyChangedCallback)null));

        /// <summary>
        /// Valore della seconda textbox (fine).
        /// </summary>
        public static readonly DependencyProperty Text2Property = DependencyProperty.Register(
            "Text2",
            typeof(string),
            typeof(DateRangePicker),
            new PropertyMetadata((PropertyChangedCallback)null));

        /// <summary>
        /// Watermark della prima textbox (inizio).
        /// </summary>
        public static readonly DependencyProperty Watermark1Property = DependencyProperty.Register(
            "Watermark1",
            typeof(string),
            typeof(DateRangePicker),
            new PropertyMetadata((PropertyChangedCallback)null));

        /// <summary>
        /// Watermark della seconda textbox (fine).
        /// </summary>
        public static readonly DependencyProperty Watermark2Property = DependencyProperty.Register(
            "Watermark2",
            typeof(string),
            typeof(DateRangePicker),
            new PropertyMetadata((PropertyChangedCallback)null));

        /// <summary>
        /// Carattere di separazione danta le textbox di inzio e fine di data.
        /// </summary>
        public static readonly DependencyProperty SeparatorProperty = DependencyProperty.Register(
            "Separator",
            typeof(string),
            typeof(DateRangePicker),
            new PropertyMetadata("-"));

        #endregion

        #region Fields

        /// <summary>
        /// Handler dell'evento scatenato alla pressione del bottone di applicazione.
        /// </summary>
        private EventHandler<DateRangeSelectedEventArgs> selectedEventHandler;

        /// <summary>
        /// Bordo del controllo.
        /// </summary>
        private Border PART_Border;

        /// <summary>
        /// Calendario di fine.
        /// </summary>
        private Calendar PART_CalendarEnd;

        /// <summary>
        /// Calendario di inzio.
        /// </summary>
        private Calendar PART_CalendarStart;

        /// <summary>
        /// Bottone per l'annullamento delle stato.
        /// </summary>
        private Button PART_ButtonAnnulla;

        /// <summary>
        /// Bottone per l'applicazione della modifica di stato.
        /// </summary>
        private Button PART_ButtonApplica;

        /// <summary>
        /// Button Posizionato a destra della textbox per mostrare i calendari.
        /// </summary>
        private Button PART_Button;

        /// <summary>
        /// Popup contenente i calendari.
        /// </summary>
        private Popup PART_Popup;

        /// <summary>
        /// Textbox di data di inizio.
        /// </summary>
        private TextBox PART_TextBox1;

        /// <summary>
        /// Textbox di data di fine.
        /// </summary>
        private TextBox PART_TextBox2;

        #endregion

        #region Event

        /// <summary>
        /// Evento scatenato dopo l'applcazione del range.
        /// </summary>
        public event EventHandler<DateRangeSelectedEventArgs> OnDateRangeSelected
        {
            // Lock-free subscribe: take a snapshot of the field and build the combined delegate
            // from it. CompareExchange stores the result only if the field still equals the
            // snapshot. Otherwise it returns the newer value and the loop retries from that value,
            // so concurrent adds are not lost.
            add
            {
                EventHandler<DateRangeSelectedEventArgs> selectedEventHandler = this.selectedEventHandler;
                EventHandler<DateRangeSelectedEventArgs> lhs;
                do
                {
                    lhs = selectedEventHandler;
                    EventHandler<DateRangeSelectedEventArgs> value2 = (EventHandler<DateRangeSelectedEventArgs>)Delegate.Combine(lhs, value);
                    // CompareExchange returns the value the field held before the call; equality
                    // with lhs means the swap took place.
                    selectedEventHandler = System.Threading.Interlocked.CompareExchange(ref this.selectedEventHandler, value2, lhs);
                }
                while ((object)selectedEventHandler != lhs);
            }
            // Same compare-and-swap loop as add, using Delegate.Remove; removing a handler that is
            // not present leaves the list unchanged.
            remove
            {
                EventHandler<DateRangeSelectedEventArgs> selectedEventHandler = this.selectedEventHandler;
                EventHandler<DateRangeSelectedEventArgs> lhs;
                do
                {
                    lhs = selectedEventHandler;
                    EventHandler<DateRangeSelectedEventArgs> value2 = (EventHandler<DateRangeSelectedEventArgs>)Delegate.Remove(lhs, value);
                    selectedEventHandler = System.Threading.Interlocked.CompareExchange(ref this.selectedEventHandler, value2, lhs);
                }
                while ((object)selectedEventHandler != lhs);
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        ///// Inizializza una nuova istanza delle classe <see cref="DateRangePicker"/>
        ///// </summary>
        static DateRangePicker()
        {
            // Makes the control look up the default style keyed by its own type, which is where
            // the PART_ template comes from.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DateRangePicker), new FrameworkPropertyMetadata(typeof(DateRangePicker)));
        }

        /// <summary>
        /// Inizializza una nuova istanza delle classe <see cref="DateRangePicker"/>
        /// </summary>
        public DateRangePicker()
        {
            // Default range runs from seven days before today up to today, both at midnight.
            // Setting Range here triggers RangeCallback, which subscribes to this instance's
            // PropertyChanged.
            this.Range = new DateRange()
            {
                Minimum = DateTime.Today.AddDays(-7),
                Maximum = DateTime.Today
            };

            // This must come after Range is set. DateFormat starts as null, so assigning "d" is a
            // change and fires RefreshTextCallback, which reads Range to fill Text1 and Text2 in
            // the culture's short date pattern.
            this.DateFormat = "d";
        }

        #endregion

        #region Properties

        /// <summary>
        /// Formato della data (es. "ddMMyyyy").
        /// </summary>
        public string DateFormat
        {
            get { return (string)this.GetValue(DateFormatProperty); }
            set { this.SetValue(DateFormatProperty, value); }
        }

        /// <summary>
        /// Flag per mostrare o meno le TextBox.
        /// </summary>
        public Visibility DateRangeTextVisibility
        {
            get { return (Visibility)this.GetValue(DateRangeTextVisibilityProperty); }
            set { this.SetValue(DateRangeTextVisibilityProperty, value); }
        }

        /// <summary>
        /// Range di date.
        /// </summary>
        public DateRange Range
        {
            get { return (DateRange)this.GetValue(RangeProperty); }
            set { this.SetValue(RangeProperty, value); }
        }

        /// <summary>
        /// Ignores the event args and always reformats both ends from Range, so it can also be
        /// called with empty args from Range_PropertyChanged.
        /// </summary>
        protected static void RefreshTextCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DateRangePicker picker = d as DateRangePicker;
            if (picker != null)
            {
                picker.Text1 = picker.Range.Minimum.ToString(picker.DateFormat);
                picker.Text2 = picker.Range.Maximum.ToString(picker.DateFormat);
            }
        }

        /// <summary>
        /// Both checks are needed: d must be a DateRangePicker to reach the handler, and the values
        /// must be DateRange. Replacing the instance does not itself rebuild the texts; that
        /// happens on the new instance's next PropertyChanged or on a DateFormat change.
        /// </summary>
        protected static void RangeCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is DateRange && d as DateRangePicker != null)
            {
                (e.OldValue as DateRange).PropertyChanged -= (d as DateRangePicker).Range_PropertyChanged;
            }

            if (e.NewValue is DateRange && d as DateRangePicker != null)
            {
                (e.NewValue as DateRange).PropertyChanged += (d as DateRangePicker).Range_PropertyChanged;
            }
        }

        /// <summary>
        /// Reacts to any property name on the subscribed DateRange; a change to either end rebuilds
        /// both texts.
        /// </summary>
        private void Range_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            RefreshTextCallback(this, new DependencyPropertyChangedEventArgs());
        }

        /// <summary>
        /// Data iniziale del range che viene mostrata dopo aver aperto il popup.
        /// </summary>
        public bool SetDefaultDisplayStartDDN
        {
            get { return (bool)this.GetValue(SetDefaultDisplayStartDDNProperty); }
            set { this.SetValue(SetDefaultDisplayStartDDNProperty, value); }
        }

        /// <summary>
        /// Valore della prima textbox (inizio).
        /// </summary>
        public string Text1
        {
            get { return (string)this.GetValue(Text1Property); }
            set { this.SetValue(Text1Property, value); }
        }

        /// <summary>
        /// Valore della seconda textbox (fine).
        /// </summary>
        public string Text2
        {
            get { return (string)this.GetValue(Text2Property); }
            set { this.SetValue(Text2Property, value); }
        }

        /// <summary>
        /// Watermark della prima textbox (inizio).
        /// </summary>
        public string Watermark1
        {
            get { return (string)this.GetValue(Watermark1Property); }
            set { this.SetValue(Watermark1Property, value); }
        }

        /// <summary>
        /// Watermark della seconda textbox (fine).
        /// </summary>
        public string Watermark2
        {
            get { return (string)this.GetValue(Watermark2Property); }
            set { this.SetValue(Watermark2Property, value); }
        }

        /// <summary>
        /// Carattere di separazione danta le textbox di inzio e fine di data.
        /// </summary>
        public string Separator
        {
            get { return (string)this.GetValue(SeparatorProperty); }
            set { this.SetValue(SeparatorProperty, value); }
        }

        #endregion

        #region Override

        /// <summary>
        /// Applica un template personalizzato al controllo.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The parts below are dereferenced without null checks. If one is absent, the
            // exception stops the remaining wiring at that point and is swallowed by the empty
            // catch, so handlers further down stay unattached.
            try
            {           
                this.PART_Button = this.GetTemplateChild("PART_Button") as Button;
                this.PART_ButtonAnnulla = this.GetTemplateChild("PART_ButtonAnnulla") as Button;
                this.PART_ButtonApplica = this.GetTemplateChild("PART_ButtonApplica") as Button;
                this.PART_CalendarEnd = this.GetTemplateChild("PART_CalendarEnd") as Calendar;
                this.PART_CalendarStart = this.GetTemplateChild("PART_CalendarStart") as Calendar;
                this.PART_Popup = this.GetTemplateChild("PART_Popup") as Popup;
                this.PART_Border = this.GetTemplateChild("PART_Border") as Border;
                if (this.PART_Border != null)
                {
                    // A transparent border is the neutral state; LostFocus switches it to red when
                    // the typed dates are rejected.
                    this.PART_Border.BorderBrush = Brushes.Transparent;
                }

                this.PART_TextBox1 = this.GetTemplateChild("PART_TextBox1") as TextBox;
                if (this.PART_TextBox1 != null)
                {
                    // Removing before adding leaves exactly one subscription when the template is
                    // applied again to the same TextBox instance.
                    this.PART_TextBox1.GotFocus -= this.PART_TextBox_GotFocus;
                    this.PART_TextBox1.GotFocus += this.PART_TextBox_GotFocus;
                    this.PART_TextBox1.LostFocus -= this.PART_TextBox_LostFocus;
                    this.PART_TextBox1.LostFocus += this.PART_TextBox_LostFocus;
                    this.PART_TextBox1.PreviewMouseLeftButtonDown -= this.PART_TextBox_PreviewMouseLeftButtonDown;
                    this.PART_TextBox1.PreviewMouseLeftButtonDown += this.PART_TextBox_PreviewMouseLeftButtonDown;
                }

                this.PART_TextBox2 = this.GetTemplateChild("PART_TextBox2") as TextBox;
                if (this.PART_TextBox2 != null)
                {
                    this.PART_TextBox2.GotFocus -= this.PART_TextBox_GotFocus;
                    this.PART_TextBox2.GotFocus += this.PART_TextBox_GotFocus;
                    this.PART_TextBox2.LostFocus -= this.PART_TextBox_LostFocus;
                    this.PART_TextBox2.LostFocus += this.PART_TextBox_LostFocus;
                    this.PART_TextBox2.PreviewMouseLeftButtonDown -= this.PART_TextBox_PreviewMouseLeftButtonDown;
                    this.PART_TextBox2.PreviewMouseLeftButtonDown += this.PART_TextBox_PreviewMouseLeftButtonDown;
                }

                // The side button opens the popup if it is closed and closes it if it is open.
                this.PART_Button.Click += (ss, ee) => this.PART_Popup.IsOpen = !this.PART_Popup.IsOpen;
                // Cancelling only closes the popup; the calendar picks are discarded because
                // Opened reloads the calendars from Range the next time.
                this.PART_ButtonAnnulla.Click += (ss, ee) => this.PART_Popup.IsOpen = false;
                // Confirming closes the popup, clears any red error border, then commits both
                // calendar selections and notifies subscribers.
                this.PART_ButtonApplica.Click += (ss, ee) =>
                {
                    this.PART_Popup.IsOpen = false;
                    this.PART_Border.BorderBrush = Brushes.Transparent;

                    // Writes into the same Range instance rather than replacing it, so the
                    // PropertyChanged subscription stays in place. SelectedDate.Value throws if a
                    // calendar has no selection; Opened seeds both selections. This path does not
                    // check that start is on or before end.
                    this.Range.Minimum = this.PART_CalendarStart.SelectedDate.Value;
                    this.Range.Maximum = this.PART_CalendarEnd.SelectedDate.Value;

                    // The event receives the same Range object that the control keeps, not a copy.
                    if (this.selectedEventHandler != null)
                    {
                        this.selectedEventHandler(this, new DateRangeSelectedEventArgs(this.Range));
                    }
                };

                // Each opening resets both the displayed month and the selection of each calendar
                // to the committed range.
                this.PART_Popup.Opened += (ss, ee) => 
                {
                    this.PART_CalendarStart.DisplayDate = this.Range.Minimum;
                    this.PART_CalendarEnd.DisplayDate = this.Range.Maximum;
                    this.PART_CalendarStart.SelectedDate = this.Range.Minimum;
                    this.PART_CalendarEnd.SelectedDate = this.Range.Maximum;
                };

                // A WPF Calendar keeps mouse capture after a date click, so the next click
                // elsewhere, such as on Applica, would only release it. Releasing capture here
                // lets that click act at once.
                this.PART_CalendarStart.PreviewMouseUp += (ss, ee) =>
                {
                    if ((Mouse.Captured is Calendar) || (Mouse.Captured is CalendarItem))
                    {
                        Mouse.Capture(null);
                    }
                };

                this.PART_CalendarEnd.PreviewMouseUp += (ss, ee) =>
                {
                    if ((Mouse.Captured is Calendar) || (Mouse.Captured is CalendarItem))
                    {
                        Mouse.Capture(null);
                    }
                };
            }
            catch (Exception)
            {              
            }            
        }

        /// <summary>
        /// Selects the whole date on focus so that typing replaces it. Exceptions are shown through
        /// MessageBoxEx; any exception that is not a ThrownException is wrapped in one first.
        /// </summary>
        private void PART_TextBox_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                var text = sender as TextBox;
                if (text != null)
                {
                    text.SelectAll();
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

        /// <summary>
        /// Runs when either box loses focus and validates the pair together. The range is committed
        /// only if both texts parse, each date passes IsDateValid against its own calendar, and
        /// start is on or before end; otherwise the failing boxes are reset and the border turns
        /// red.
        /// </summary>
        private void PART_TextBox_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // If either box is empty, nothing happens: Range, the texts and the border colour
                // stay as they are.
                if (!string.IsNullOrEmpty(this.PART_TextBox1.Text) && !string.IsNullOrEmpty(this.PART_TextBox2.Text))
                {
                    DateTime dt1;
                    // TryParse uses the current culture, not DateFormat. Text in a custom format
                    // that the culture cannot read counts as unparsable and is reset.
                    bool result1 = DateTime.TryParse(this.PART_TextBox1.Text, out dt1);

                    DateTime dt2;
                    bool result2 = DateTime.TryParse(this.PART_TextBox2.Text, out dt2);

                    if (result1 && result2 && this.IsDateValid(dt1, this.PART_CalendarStart) &&
                        this.IsDateValid(dt2, this.PART_CalendarEnd) && dt1 <= dt2)
                    {
                        this.PART_Border.BorderBrush = Brushes.Transparent;
                        this.Range.Minimum = dt1;
                        this.Range.Maximum = dt2;

                        if (this.selectedEventHandler != null)
                        {
                            this.selectedEventHandler(this, new DateRangeSelectedEventArgs(this.Range));
                        }
                    }
                    else
                    {
                        // Only a box whose own date failed to parse or validate is reset to the
                        // committed value. When both dates are valid but start is after end, both
                        // texts stay as typed and only the border turns red, and Range is left
                        // unchanged.
                        if (!result1 || (result1 && !this.IsDateValid(dt1, this.PART_CalendarStart)))
                        {
                            this.PART_TextBox1.Text = this.Range.Minimum.ToString(this.DateFormat);
                        }

                        if (!result2 || (result2 && !this.IsDateValid(dt2, this.PART_CalendarEnd)))
                        {
                            this.PART_TextBox2.Text = this.Range.Maximum.ToString(this.DateFormat);
                        }

                        this.PART_Border.BorderBrush = Brushes.Red;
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

        /// <summary>
        /// A date is valid when it lies within the calendar's DisplayDateStart and DisplayDateEnd,
        /// where a null bound means no limit, and outside every blackout range. All comparisons
        /// include both ends and the time of day. Parsed date-only text is at midnight, so a date
        /// equal to DisplayDateEnd passes.
        /// </summary>
        private bool IsDateValid(DateTime date, Calendar calendar)
        {
            if (calendar.DisplayDateStart != null && date < calendar.DisplayDateStart)
            {
                return false;
            }

            if (calendar.DisplayDateEnd != null && date > calendar.DisplayDateEnd)
            {
                return false;
            }

            // A date equal to a blackout range's Start or End is rejected.
            if (calendar.BlackoutDates != null && calendar.BlackoutDates.Any(x => date >= x.Start && date <= x.End))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// On the first click into an unfocused box the click is marked handled and focus is set in
        /// code. This stops the caret placement from undoing the SelectAll done in GotFocus. Later
        /// clicks, with focus already inside, pass through normally.
        /// </summary>
        private void PART_TextBox_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            TextBox text = sender as TextBox;
            if (text != null && !text.IsKeyboardFocusWithin)
            {
                e.Handled = true;
                text.Focus();
            }
        }

        #endregion
    }
}
