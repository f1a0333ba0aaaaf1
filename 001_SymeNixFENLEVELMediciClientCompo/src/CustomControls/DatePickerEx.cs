/*
 * Extends the WPF DatePicker with its own SelectedDate and Text properties, using the base
 * control's selection only as a short-lived signal from the drop-down calendar. A date arrives by
 * one of two paths. Text typed into the template's text box is parsed when focus leaves it and
 * checked against DisplayDateStart, DisplayDateEnd and BlackoutDates. A day picked in the calendar
 * is read from the base SelectedDate when the calendar closes. Both paths end in SelectDate, which
 * stores the value, clears the base selection, raises DateSelected and can add the day to
 * BlackoutDates, while EmptyDate reverses this; template parts are looked up on the first Loaded.
 */
namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.CustomControls
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using CommonComponents.Core.Exceptions;
    using ClientComponents.CommonControls.MessageBox;
    using System.Windows.Input;
    using System.Windows.Media;
    using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Common;
    using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Anagrafica;

    /// <summary>
    /// DatePicker custom.
    /// Gestisce la data selezionata tramite la TextBox del template e il calendario,
    /// con validazione rispetto al range impostato e alle BlackoutDates
    /// </summary>
    public class DatePickerEx : DatePicker, IDisposable
    {
        #region Dichiarazione componenti grafici

        // Pulsante di Cancellazione Data
        private ToolBarButton PART_ButtonEmptyDate;

        // TextBox contenente la data in formato stringa
        private TextBox PART_TextBox;

        // Bordo del contenitore, utilizzato dalla logica
        private Border PART_Border;

        #endregion Dichiarazione componenti grafici

        #region Eventi

        /// <summary>
        /// Raised by SelectDate with the newly stored date and by EmptyDate with null. It is not
        /// raised when SetNullIfDateNotValid clears the value after invalid text, or when
        /// ReturnNullIfNotSelected clears it after the calendar closes.
        /// </summary>
        public event EventHandler<DateSelectedEventArgs> DateSelected;

        #endregion Eventi

        #region Properties

        // Indica se mostrare solo la icona del calendario a comboparte del controllo
        public bool ShowIconOnly { get; set; }

        // Se settato a true, al controllo viene aggiunto l'icona per svuotare la data
        public static readonly DependencyProperty ShowEmptyIconProperty = DependencyProperty.Register("ShowEmptyIcon",
                                                    typeof(bool),
                                                    typeof(DatePickerEx),
                                                    new PropertyMetadata(false));

        /// <summary>
        /// When true, the template can show the clear-date button, whose Click is wired in
        /// DatePickerEx_Loaded to call EmptyDate.
        /// </summary>
        public bool ShowEmptyIcon
        {
            get { return (bool)GetValue(ShowEmptyIconProperty); }
            set { SetValue(ShowEmptyIconProperty, value); }
        }

        // Imposta un Visibility da utilizzare se non si usano le icone di cancellazione
        public static readonly DependencyProperty VisibilityIfShowEmptyIconFalseProperty = DependencyProperty.Register("VisibilityIfShowEmptyIconFalse",
                                                            typeof(Visibility),
                                                            typeof(DatePickerEx),
                                                            new PropertyMetadata(Visibility.Collapsed));

        public Visibility VisibilityIfShowEmptyIconFalse
        {
            get { return (Visibility)GetValue(VisibilityIfShowEmptyIconFalseProperty); }
            set { SetValue(VisibilityIfShowEmptyIconFalseProperty, value); }
        }

        // Formato con cui la data selezionata viene riportata in Text
        public static readonly DependencyProperty DateFormatProperty = DependencyProperty.Register("DateFormat",
                                                            typeof(string),
                                                            typeof(DatePickerEx),
                                                            new PropertyMetadata(string.Empty, new PropertyChangedCallback(selectedDateChanged)));

        public string DateFormat
        {
            get { return (string)GetValue(DateFormatProperty); }
            set { SetValue(DateFormatProperty, value); }
        }

        // Imposta e ottiene la data selezionata
        public static readonly DependencyProperty SelectedDateProperty = DependencyProperty.Register("SelectedDate",
                                                             typeof(DateTime?),
                                                             typeof(DatePickerEx),
                                                             new PropertyMetadata(null, new PropertyChangedCallback(selectedDateChanged)));

        public DateTime? SelectedDate
        {
            get { return (DateTime?)GetValue(SelectedDateProperty); }
            set { SetValue(SelectedDateProperty, value); }
        }

        /// <summary>
        /// Shared by DateFormat and SelectedDate, so changing either one rewrites Text. With the
        /// default empty DateFormat, DateTime.ToString("") uses the culture's general format, so
        /// Text includes a time part. A null SelectedDate gives an empty Text.
        /// </summary>
        private static void selectedDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DatePickerEx Self = d as DatePickerEx;
            if (Self != null)
            {
                // Assigning Text here goes through the Text dependency property declared in this
                // class, not the base DatePicker's Text.
                Self.Text = Self.SelectedDate.HasValue ?
                                Self.SelectedDate.Value.ToString(Self.DateFormat) : string.Empty;
            }
        }

        // Questa proprietà permette per intero il testo presente nella TextBox del DatePicker
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text",
                                                             typeof(string),
                                                             typeof(DatePickerEx),
                                                             new PropertyMetadata(null));

        /// <summary>
        /// Written by selectedDateChanged from SelectedDate and DateFormat. The text box's own
        /// content is read and written separately in PART_TextBox_LostFocus and OnCalendarClosed.
        /// </summary>
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        // Proprietà per la watermark del controllo
        public static readonly DependencyProperty WatermarkProperty = DependencyProperty.Register("Watermark",
                                                         typeof(string),
                                                         typeof(DatePickerEx),
                                                         new PropertyMetadata(null));

        public string Watermark
        {
            get { return (string)GetValue(WatermarkProperty); }
            set { SetValue(WatermarkProperty, value); }
        }

        public static readonly DependencyProperty IsEditingProperty = DependencyProperty.Register("IsEditing",
                                                         typeof(bool),
                                                         typeof(DatePickerEx),
                                                         new PropertyMetadata(true));

        public bool IsEditing
        {
            get { return (bool)GetValue(IsEditingProperty); }
            set { SetValue(IsEditingProperty, value); }
        }

        // Proprietà utilizzata per indicare se la data iniziale del calendario cade (viene inizializzata) sulla DDN del paziente
        public static readonly DependencyProperty SetDefaultDisplayStartDDNProperty = DependencyProperty.Register("SetDefaultDisplayStartDDN",
                                                                                            typeof(bool),
                                                                                            typeof(DatePickerEx),
                                                                                            new PropertyMetadata(false));

        /// <summary>
        /// Read once in DatePickerEx_Loaded. Because IsDateValid treats DisplayDateStart as a lower
        /// bound, typed dates before the patient's DDN are then rejected as well as hidden in the
        /// calendar.
        /// </summary>
        public bool SetDefaultDisplayStartDDN
        {
            get { return (bool)GetValue(SetDefaultDisplayStartDDNProperty); }
            set { SetValue(SetDefaultDisplayStartDDNProperty, value); }
        }

        public static readonly DependencyProperty SetNullIfDateNotValidProperty = DependencyProperty.Register("SetNullIfDateNotValid",
                                                                                                  typeof(bool),
                                                                                                  typeof(DatePickerEx),
                                                                                                  new PropertyMetadata(false));

        /// <summary>
        /// Decides what happens to invalid text on focus loss: when true, SelectedDate is cleared;
        /// when false, the text box is set back to the last stored date.
        /// </summary>
        public bool SetNullIfDateNotValid
        {
            get { return (bool)GetValue(SetNullIfDateNotValidProperty); }
            set { SetValue(SetNullIfDateNotValidProperty, value); }
        }

        public static readonly DependencyProperty ForceDateNotNullProperty = DependencyProperty.Register("ForceDateNotNull",
                                                                                         typeof(bool),
                                                                                         typeof(DatePickerEx),
                                                                                         new PropertyMetadata(false));

        /// <summary>
        /// When true, an empty text box on focus loss is sent through parsing instead of EmptyDate.
        /// TryParse fails on empty text, so the input is marked invalid and handled according to
        /// SetNullIfDateNotValid.
        /// </summary>
        public bool ForceDateNotNull
        {
            get { return (bool)GetValue(ForceDateNotNullProperty); }
            set { SetValue(ForceDateNotNullProperty, value); }
        }

        /// <summary>
        /// When true, each date stored by SelectDate is added to BlackoutDates as a one-day range,
        /// so it cannot be picked again until EmptyDate removes it.
        /// </summary>
        public bool AddSelectedToBlockoutDates { get; set; }

        /// <summary>
        /// When true, closing the calendar without picking a day clears SelectedDate. When false,
        /// the previous value stays.
        /// </summary>
        public bool ReturnNullIfNotSelected { get; set; }

        #endregion Properties

        #region Costruttore e inizializzazione

        public DatePickerEx()
        {
            // Template parts are looked up in the Loaded handler, which detaches itself after it
            // first runs.
            this.Loaded += new RoutedEventHandler(this.DatePickerEx_Loaded);
        }

        // Costruttore statico (inizializzazione delle variabili)
        static DatePickerEx()
        {
            // Imposta lo style tramite resource.xmal
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DatePickerEx), new FrameworkPropertyMetadata(typeof(DatePickerEx)));
        }
        #endregion Costruttore e inizializzazione

        #region Dispose

        // Metodo dell'interfaccia da implementare obbligatoriamente.
        public void Dispose()
        {
        }
        #endregion Dispose

        #region Eventi di impostazione caratteristiche a runtime

        // Inizializzazione del controllo (utilizzo dei controlli del template)
        private void DatePickerEx_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The handler removes itself, so template lookup and the patient-date default run
                // only on the first Loaded.
                this.Loaded -= new RoutedEventHandler(this.DatePickerEx_Loaded);
                this.Unloaded += new RoutedEventHandler(this.DatePickerEx_Unloaded);

                // Each template part is optional: a template without it leaves the field null, and
                // the matching wiring is skipped.
                PART_ButtonEmptyDate = GetTemplateChild("PART_ButtonEmptyDate") as ToolBarButton;
                if (PART_ButtonEmptyDate != null)
                {
                    // Removing before adding keeps the handler attached once, even if the same
                    // part instance is wired again.
                    PART_ButtonEmptyDate.Click -= new RoutedEventHandler(BtnEmptyDate_Click);
                    PART_ButtonEmptyDate.Click += new RoutedEventHandler(BtnEmptyDate_Click);
                }

                PART_TextBox = GetTemplateChild("PART_TextBox") as TextBox;
                if (PART_TextBox != null)
                {
                    PART_TextBox.GotFocus -= new RoutedEventHandler(this.PART_TextBox_GotFocus);
                    PART_TextBox.GotFocus += new RoutedEventHandler(this.PART_TextBox_GotFocus);

                    PART_TextBox.LostFocus -= new RoutedEventHandler(this.PART_TextBox_LostFocus);
                    PART_TextBox.LostFocus += new RoutedEventHandler(this.PART_TextBox_LostFocus);

                    // Intercepting the preview mouse-down lets a first click into the box give it
                    // focus and select all of its text, instead of placing the caret.
                    PART_TextBox.PreviewMouseLeftButtonDown -= new MouseButtonEventHandler(PART_TextBox_PreviewMouseLeftButtonDown);
                    PART_TextBox.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(PART_TextBox_PreviewMouseLeftButtonDown);
                }

                PART_Border = GetTemplateChild("PART_Border") as Border;
                if (PART_Border != null)
                {
                    PART_Border.BorderBrush = Brushes.Transparent;
                }

                // Applies only when no DisplayDateStart has been set and a current patient exists
                // in Instances.Instance.
                if (this.SetDefaultDisplayStartDDN)
                    if (this.DisplayDateStart == null && Instances.Instance.Paziente != null)
                        this.DisplayDateStart = Instances.Instance.Paziente.DDN;
            }
            catch (ThrownException exc)
            {
                // UI handlers cannot let exceptions escape. ThrownException is shown as is, and
                // any other exception is first wrapped with its message.
                MessageBoxEx.ShowError(exc);
            }
            catch (Exception exc)
            {
                MessageBoxEx.ShowError(new ThrownException(exc.Message, exc));
            }
        }

        #endregion Eventi di impostazione caratteristiche a runtime

        // Seleziona l'elemento di testo se il focus viene dato alla textbox
        private void PART_TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                TextBox obj = sender as TextBox;
                if (obj != null)
                {
                    // Selecting all on focus means typing replaces the current date text instead
                    // of inserting into it.
                    obj.SelectAll();
                }
            }
            catch (ThrownException exc)
            {
                MessageBoxEx.ShowError(exc);
            }
            catch (Exception exc)
            {
                MessageBoxEx.ShowError(new ThrownException(exc.Message, exc));
            }
        }

        /// <summary>
        /// Checks a parsed date against the control's limits, with both ends inclusive. A date
        /// equal to DisplayDateStart or DisplayDateEnd passes, a date one day before
        /// DisplayDateStart fails, and a date equal to a blackout range's Start or End fails. Unset
        /// limits impose no bound.
        /// </summary>
        private bool IsDateValid(DateTime d)
        {
            if ((DisplayDateStart != null) && (d < (DisplayDateStart ?? DateTime.MinValue)))
                return false;

            if ((DisplayDateEnd != null) && (d > (DisplayDateEnd ?? DateTime.MaxValue)))
                return false;
            // Each blackout range is compared on Start and End as stored, including any time of
            // day carried by the parsed value.
            if ((BlackoutDates != null) && (BlackoutDates.Any(x => (d >= x.Start) && (d <= x.End))))
                return false;

            return true;
        }

        /// <summary>
        /// Common commit step for typed and calendar-picked dates. Order matters: the value is
        /// stored first, so the callback rewrites Text. The base selection is then cleared before
        /// any blackout is added, because the WPF blackout collection rejects a range containing
        /// the base control's selected date.
        /// </summary>
        private void SelectDate(DateTime d)
        {
            if (PART_Border != null)
            {
                PART_Border.BorderBrush = Brushes.Transparent;
            }

            // Triggers selectedDateChanged, which reformats Text with DateFormat.
            this.SelectedDate = d;
            // Clearing the base selection lets OnCalendarClosed treat a non-null base SelectedDate
            // as a fresh pick only.
            base.SelectedDate = null;

            if (this.DateSelected != null)
                this.DateSelected(this, new DateSelectedEventArgs(this.SelectedDate));

            // The blackout is a single-day range from the stored value to itself, matching what
            // RemoveBlockoutDate looks for when EmptyDate runs.
            if (this.AddSelectedToBlockoutDates && this.SelectedDate != null)
                this.BlackoutDates.Add(new CalendarDateRange(this.SelectedDate ?? DateTime.MaxValue, this.SelectedDate ?? DateTime.MaxValue));
        }

        // Gestisce la perdita del focus della textbox valutando il valore di testo immesso
        private void PART_TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Focus loss is where typed text is committed. Valid text becomes SelectedDate,
            // invalid text turns the border red, and empty text clears the date unless
            // ForceDateNotNull is set.
            try
            {
                // Se il testo è settato, oppure il valore non può essere nullo
                if (!string.IsNullOrEmpty(this.PART_TextBox.Text) || this.ForceDateNotNull)
                {
                    // Controllo che la data sia effettivamente una data
                    DateTime d;
                    // Parsing uses the current culture and accepts a time part. Text such as a
                    // lone word makes result false and leads to the invalid branch.
                    bool result = DateTime.TryParse(this.PART_TextBox.Text, out d);

                    // Controllo che la data sia inclusa nel range impostato nel controllo
                    if (result && IsDateValid(d))
                    {
                        // On success, SelectDate also resets the border, so a red mark from
                        // earlier invalid input disappears.
                        this.SelectDate(d);
                    }
                    else
                    {
                        // Evidenzio il controllo come non valido
                        this.PART_Border.BorderBrush = Brushes.Red;
                        // On the clearing path, SelectedDate is set to null directly. DateSelected
                        // is not raised and no blackout entry is removed here.
                        if (this.SetNullIfDateNotValid)
                            this.SelectedDate = null;
                        else
                            this.PART_TextBox.Text = this.SelectedDate != null ?
                                                     this.SelectedDate.Value.ToShortDateString() : string.Empty;
                    }
                }
                else
                {
                    // Cancello l'ultima data inserita
                    this.EmptyDate();
                }
            }
            catch (ThrownException exc)
            {
                MessageBoxEx.ShowError(exc);
            }
            catch (Exception exc)
            {
                MessageBoxEx.ShowError(new ThrownException(exc.Message, exc));
            }
        }

        // Handler del preview left mouse click
        void PART_TextBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only the first click on an unfocused box is swallowed. Once the box has keyboard
            // focus, clicks behave normally for caret placement and dragging.
            TextBox obj = sender as TextBox;
            if ((obj != null) && (!obj.IsKeyboardFocusWithin))
            {
                e.Handled = true;
                // Focusing raises GotFocus, which selects all text.
                obj.Focus();
            }
        }

        // Eventi di unload del control per liberare le risorse
        private void DatePickerEx_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only the clear-button handler is detached here. The text box handlers stay
                // attached to their part.
                if (PART_ButtonEmptyDate != null)
                {
                    PART_ButtonEmptyDate.Click -= new RoutedEventHandler(BtnEmptyDate_Click);
                }
            }
            catch (ThrownException exc)
            {
                MessageBoxEx.ShowError(exc);
            }
            catch (Exception exc)
            {
                MessageBoxEx.ShowError(new ThrownException(exc.Message, exc));
            }
        }

        #region Handler per l'eliminazione della data inserita

        // Manager del click sul pulsante di cancellazione data
        private void BtnEmptyDate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // EmptyDate can throw ThrownException, which is shown here instead of escaping the
                // click handler.
                this.EmptyDate();
            }
            catch (ThrownException exc)
            {
                MessageBoxEx.ShowError(exc);
            }
            catch (Exception exc)
            {
                MessageBoxEx.ShowError(new ThrownException(exc.Message, exc));
            }
        }

        #endregion Handler per l'eliminazione della data inserita

        #region Gestione calendario

        // Update di SelectedDate in caso di scelta della data dall'interfaccia grafica
        // (elemento calendario)
        protected override void OnCalendarClosed(RoutedEventArgs e)
        {
            // Runs after the drop-down closes, whether or not a day was picked. OnCalendarOpened
            // nulls the base selection, so a non-null value here means the user chose a day.
            try
            {
                // The base handler runs first, before the base selection is read and then cleared
                // through SelectDate.
                base.OnCalendarClosed(e);

                if (this.PART_Border != null)
                {
                    this.PART_Border.BorderBrush = Brushes.Transparent;
                }

                if (base.SelectedDate != null)
                {
                    // The calendar pick skips IsDateValid, relying on the calendar itself to keep
                    // days outside the display range or in BlackoutDates from being chosen.
                    this.SelectDate(base.SelectedDate.Value);
                    // The box is set from the stored value in short-date form after SelectDate has
                    // run. Without this step it would still hold whatever the base control wrote.
                    this.PART_TextBox.Text = this.SelectedDate != null ? this.SelectedDate.Value.ToShortDateString() : string.Empty;
                }
                else
                {
                    // An unpicked close leaves the value as it was unless ReturnNullIfNotSelected
                    // is set.
                    if (this.ReturnNullIfNotSelected)
                        this.SelectedDate = null;
                }
            }
            catch (ThrownException exc)
            {
                MessageBoxEx.ShowError(exc);
            }
            catch (Exception exc)
            {
                MessageBoxEx.ShowError(new ThrownException(exc.Message, exc));
            }
        }

        // Imposto la data contenuta (o meno) nella TextBox come data selezionata nel controllo di calendario (Calendario aperto manualmentre)
        protected override void OnCalendarOpened(RoutedEventArgs e)
        {
            try
            {
                // After the base handler, the base selection is cleared so that only a new pick is
                // seen on close. The month view is then centred on the stored date, or on today
                // when none is stored.
                base.OnCalendarOpened(e);
                // Reset dell'evento di chiusura del calendario (la SelectedDate viene impostata subiato dall'evento di apertura del control)
                base.SelectedDate = null;
                // Imposta la data selezionata al centro del calendario (calendario di tipo Month)
                this.DisplayDate = this.SelectedDate != null ? this.SelectedDate.Value : DateTime.Today;
            }
            catch (ThrownException exc)
            {
                MessageBoxEx.ShowError(exc);
            }
            catch (Exception exc)
            {
                MessageBoxEx.ShowError(new ThrownException(exc.Message, exc));
            }
        }
        #endregion Gestione calendario

        #region Aggiunta e rimozione di elementi da BlackoutDates

        /// <summary>
        /// Rimuove da BlackoutDates la data indicata
        /// </summary>
        /// <param name="date"></param>
        public void RemoveBlockoutDate(DateTime date)
        {
            // Matches only a range whose Start and End both equal the given value exactly, time of
            // day included, which is the one-day shape added by this class. FirstOrDefault yields
            // null when no such range exists.
            try
            {
                var item = this.BlackoutDates.FirstOrDefault(x => x.Start == date && x.End == date);
                this.BlackoutDates.Remove(item);
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception exc)
            {
                // Unexpected errors are wrapped with the date that was being removed. An existing
                // ThrownException passes through unchanged.
                throw new ThrownException("Errore durante la rimozione dalle BlockoutDates", exc, date);
            }
        }

        /// <summary>
        /// Inizializza un elenco di elementi da inserire in BlackoutDates
        /// </summary>
        /// <param name="dates"></param>
        public void InitBlockoutDates(List<DateTime> dates)
        {
            // Replaces the whole blackout set: for a list of three dates, the collection ends with
            // exactly three one-day ranges. A null list fails after the clear, so the previous
            // blackouts are already gone when ThrownException is thrown.
            try
            {
                this.BlackoutDates.Clear();

                dates.ForEach(date => this.BlackoutDates.Add(new CalendarDateRange(date, date)));
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception exc)
            {
                throw new ThrownException("Errore durante l'inizializzazione delle BlockoutDates", exc, dates);
            }
        }

        /// <summary>
        /// Aggiunge alle BlockOutDates una data
        /// </summary>
        /// <param name="date"></param>
        public void AddBlockOutDate(DateTime date)
        {
            try
            {
                // Adds a one-day range, the same shape that RemoveBlockoutDate and EmptyDate look
                // for.
                this.BlackoutDates.Add(new CalendarDateRange(date, date));
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception exc)
            {
                throw new ThrownException("Errore durante l'aggiunta della BlockoutDate", exc, date);
            }
        }

        #endregion Aggiunta e rimozione di elementi da BlackoutDates

        #region Public method per la manipolazione del contenuto del control

        /// <summary>
        /// Svuota la data impostata sul calendario
        /// </summary>
        public void EmptyDate()
        {
            // Clears the stored date, the red mark and any blackout tied to that date, then
            // notifies listeners with null.
            try
            {
                this.PART_Border.BorderBrush = Brushes.Transparent;
                // Removing the blackout before clearing the value frees the day for selection
                // again when AddSelectedToBlockoutDates had blocked it.
                if (this.SelectedDate != null)
                    this.RemoveBlockoutDate(this.SelectedDate.Value);

                // Setting null runs selectedDateChanged, which empties Text.
                this.SelectedDate = null;

                // Listeners receive DateSelectedEventArgs built from the now-null SelectedDate.
                if (this.DateSelected != null)
                    this.DateSelected(this, new DateSelectedEventArgs(this.SelectedDate));
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception exc)
            {
                throw new ThrownException("Errore durante la cancellazione della data selezionata", exc);
            }
        }
        #endregion Public method per la manipolazione del contenuto del control
    }

    /// <summary>
    /// Event data carrying a DateRange, either built from two dates or passed in as an existing
    /// instance.
    /// </summary>
    public class DateRangeSelectedEventArgs : EventArgs
    {
        public DateRange Range { get; set; }

        /// <summary>
        /// Builds a new DateRange with Minimum set to dateStart and Maximum set to dateEnd. No
        /// check is made that the start is on or before the end.
        /// </summary>
        public DateRangeSelectedEventArgs(DateTime dateStart, DateTime dateEnd)
        {
            this.Range = new DateRange();
            this.Range.Minimum = dateStart;
            this.Range.Maximum = dateEnd;
        }

        public DateRangeSelectedEventArgs(DateRange range)
        {
            // The given instance is stored as it is, so changes made to it later are seen through
            // Range.
            this.Range = range;
        }
    }
}
