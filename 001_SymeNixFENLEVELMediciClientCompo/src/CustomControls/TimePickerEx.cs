/*
 * Text box for entering a time of day, kept as a nullable minute count in Valore and shown as
 * hh:mm in Texts. On Loaded it finds the PART_TextBox template part, wires its focus, text, key
 * and mouse handlers, and focuses it. While the user types, any text that breaks the partial hh:mm
 * pattern is reverted to the last good text in OldValue, and a colon is added after two digits,
 * except right after Backspace or Delete. On losing focus, the entry is completed and parsed into
 * Valore, or the display is restored from Valore. Handler errors are shown through MessageBoxEx
 * instead of being thrown.
 */
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.MessageBox;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.CustomControls
{
    public class TimePickerEx : TextBox
    {
        #region protected members
        /// <summary>
        /// Inner text box taken from the template in the Loaded handler; it is null before then, or
        /// if the template lacks the part.
        /// </summary>
        private TextBox PART_TextBox;
        /// <summary>
        /// Set by PreviewKeyDown when the last key was Backspace or Delete; while it is set, the
        /// text handler skips both validation and the colon insertion.
        /// </summary>
        private bool IsDeleted;
        /// <summary>
        /// Last text that passed validation, or the text present when focus arrived; the text
        /// handler puts it back when an edit breaks the pattern.
        /// </summary>
        private string OldValue;

        /// <summary>
        /// Raised with the picker itself as sender, after the inner box loses or gets focus.
        /// </summary>
        public event RoutedEventHandler OnLostPickerFocus;
        public event RoutedEventHandler OnGotPickerFocus;
        #endregion

        #region Dependency Property

        /// <summary>
        /// Indica il valore numerico dello span
        /// </summary>
        public static readonly DependencyProperty ValoreProperty =
            DependencyProperty.Register("Valore",
            typeof(short?), typeof(TimePickerEx),
            new PropertyMetadata(null, new PropertyChangedCallback(ValoreChanged)));

        public short? Valore
        {
            get { return (short?)GetValue(ValoreProperty); }
            set { SetValue(ValoreProperty, value); }
        }

        public static readonly DependencyProperty IsNullableProperty =
          DependencyProperty.Register("IsNullable",
          typeof(bool), typeof(TimePickerEx),
          new PropertyMetadata(false));

        public bool IsNullable
        {
            get { return (bool)GetValue(IsNullableProperty); }
            set { SetValue(IsNullableProperty, value); }
        }

        /// <summary>
        /// Cambia il valore dell'ora mostrandolo nella casella di Input della textbox
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void ValoreChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Example: Valore 375 gives 6 h 15 min, shown as 06:15. Values of 1440 or more wrap,
            // since hh holds only the hours part, so 1500 shows as 01:00.
            var spanPicker = d as TimePickerEx;
            if (spanPicker != null && spanPicker.Valore != null)
            {
                TimeSpan time = TimeSpan.FromMinutes(spanPicker.Valore.Value);
                spanPicker.Texts = time.ToString(@"hh\:mm");
            }
            // A null Valore clears the text.
            if (spanPicker != null && (spanPicker.Valore ?? null) == null)
            {
                spanPicker.Texts = "";
            }

        }

        /// <summary>
        /// Indica il valore dell'ora scritto dall'utente
        /// </summary>
        public static readonly DependencyProperty TextsProperty =
            DependencyProperty.Register("Texts",
            typeof(string), typeof(TimePickerEx),
            new PropertyMetadata(string.Empty, OnTextChanged));

        public string Texts
        {
            get { return (string)GetValue(TextsProperty); }
            set { SetValue(TextsProperty, value); }
        }

        /// <summary>
        /// Gestore del proprietà che modifica il carattere "." e "," in ":"
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Assigning Texts inside its own callback runs the callback again, but that nested
            // pass sets an unchanged string, so the recursion stops there.
            var spanPicker = d as TimePickerEx;
            if (spanPicker != null)
            {
                spanPicker.Texts = spanPicker.Texts.Replace('.', ':').Replace(',', ':');
            }
        }
        #endregion
        #region Constructor
        /// <summary>
        /// Costruttore
        /// </summary>
        public TimePickerEx()
        {
            // Wiring waits for Loaded because template parts can only be found once the template
            // has been applied.
            Loaded += TimePickerEx_Loaded;
        }

        static TimePickerEx()
        {
            // Makes the control use a style keyed on TimePickerEx instead of the TextBox one; that
            // style's template must provide PART_TextBox.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TimePickerEx),
                new FrameworkPropertyMetadata(typeof(TimePickerEx)));
        }
        #endregion
        #region Public Methods

        /// <summary>
        /// Gestisce il caricamento della textbox inizializzando le proprietà e i metodi di input
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TimePickerEx_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Unsubscribes first, so the wiring runs only once even if the control is unloaded
                // and loaded again.
                Loaded -= TimePickerEx_Loaded;
                PART_TextBox = GetTemplateChild("PART_TextBox") as TextBox;
                if (PART_TextBox != null)
                {
                    // Each handler is removed before being added, so none is attached twice.
                    PART_TextBox.GotFocus -= PART_TextBox_GotFocus;
                    PART_TextBox.GotFocus += PART_TextBox_GotFocus;

                    PART_TextBox.LostFocus -= PART_TextBox_LostFocus;
                    PART_TextBox.LostFocus += PART_TextBox_LostFocus;

                    PART_TextBox.TextChanged -= PART_TextBox_TextChanged;
                    PART_TextBox.TextChanged += PART_TextBox_TextChanged;

                    PART_TextBox.PreviewKeyDown -= PART_TextBox_PreviewKeyDown;
                    PART_TextBox.PreviewKeyDown += PART_TextBox_PreviewKeyDown;

                    PART_TextBox.PreviewMouseLeftButtonDown -= PART_TextBox_PreviewMouseLeftButtonDown;
                    PART_TextBox.PreviewMouseLeftButtonDown += PART_TextBox_PreviewMouseLeftButtonDown;

                    // Focusing here runs the GotFocus handler, so OldValue is recorded before any
                    // typing.
                    PART_TextBox.Focus();
                }
            }
            catch (ThrownException thwEx)
            {
                MessageBoxEx.ShowError(thwEx);
            }
            catch (Exception ex)
            {
                MessageBoxEx.ShowError(new ThrownException(ex.Message, ex));
            }

        }

        /// <summary>
        /// Gestisce la visualizzazione e il salvataggio dell'ora inserita
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PART_TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // After Backspace or Delete, any text is accepted, including an empty box or a
                // "12" left after removing the colon; otherwise these would be reverted or
                // re-extended at once.
                if (IsDeleted)
                {
                    return;
                }

                var txt = sender as TextBox;
                // Accepts one or two digits, optionally followed by a colon and one or two more
                // digits: "7", "12:" and "7:05" pass, while "123" and "12:345" do not.
                var regex = new System.Text.RegularExpressions.Regex("^" +
                    "([0-9]{1,2}" +
                    "|[0-9]{1,2}:" +
                    "|[0-9]{1,2}:[0-9]{1,2}" +
                    ")$");

                if (txt != null && regex.IsMatch(txt.Text))
                {
                    OldValue = txt.Text;
                    int value;
                    // Exactly two characters that parse as an integer mean two digits, so a colon
                    // is appended and "12" becomes "12:". That assignment re-enters this handler,
                    // which accepts "12:" and stores it in OldValue. "1:" also has two characters,
                    // but it fails the parse.
                    if (txt.Text.Count() == 2 && int.TryParse(txt.Text, out value))
                    {
                        txt.Text = txt.Text + ":";
                        txt.CaretIndex = txt.Text.Count();
                    }
                }
                else
                {
                    if (txt == null)
                    {
                        return;
                    }

                    // A rejected edit puts back the last accepted text and moves the caret to its
                    // end.
                    txt.Text = OldValue;
                    txt.CaretIndex = OldValue.Count();
                }

            }
            catch (ThrownException thwEx)
            {
                MessageBoxEx.ShowError(thwEx);
            }
            catch (Exception ex)
            {
                MessageBoxEx.ShowError(new ThrownException(ex.Message, ex));
            }
        }

        /// <summary>
        /// Memorizza il testo e lo seleziona alla presa del focus
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PART_TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                var txt = sender as TextBox;
                if (txt != null)
                {
                    OldValue = txt.Text;
                }
                var textBox = sender as TextBox;
                if (textBox != null)
                {
                    // Selecting all lets the first keystroke replace the old entry.
                    textBox.SelectAll();
                }

                if (OnGotPickerFocus != null)
                {
                    OnGotPickerFocus(this, e);
                }

            }
            catch (ThrownException thwEx)
            {
                MessageBoxEx.ShowError(thwEx);
            }
            catch (Exception ex)
            {
                MessageBoxEx.ShowError(new ThrownException(ex.Message, ex));
            }
        }

        /// <summary>
        /// Sovrascrive l'evento di input della stringa di textbox
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            try
            {
                // Runs while text input tunnels down to the inner box, before the character is
                // inserted; it normalises the separators already in Texts, not the incoming
                // character.
                Texts = Texts.Replace('.', ':').Replace(',', ':');
            }
            catch (ThrownException thwEx)
            {
                MessageBoxEx.ShowError(thwEx);
            }
            catch (Exception ex)
            {
                MessageBoxEx.ShowError(new ThrownException(ex.Message, ex));
            }
        }

        /// <summary>
        /// Gestisce il consolidamento del valore dell'ora alla perdita del focus sulla textbox
        /// la conversione viene fatta in campo jolly cioè accetta diversi tipi di input. (es: 6 -> 06:00)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PART_TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                var txt = sender as TextBox;
                if (txt != null && !string.IsNullOrEmpty(txt.Text))
                {
                    // Short entries are completed before parsing: "6" becomes "06:00", "14"
                    // becomes "14:00" and "14:" becomes "14:00"; other text is parsed as typed.
                    string text = txt.Text;
                    if (txt.Text.Count() == 1)
                    {
                        text = "0" + txt.Text + ":00";
                    }
                    else
                        if (txt.Text.Count() == 2)
                        {
                            int output;
                            if (int.TryParse(text, out output))
                            {
                                text = txt.Text + ":00";
                            }
                        }
                        else
                            if (txt.Text.Count() == 3)
                            {
                                int output;
                                if (!int.TryParse(text, out output)) //non è in formato decimale
                                {
                                    text = txt.Text + "00";
                                }
                            }

                    TimeSpan ts;

                    // Accepted only if it parses and stays under a full day of 1440 minutes.
                    var isValid = TimeSpan.TryParse(text, out ts); //range 00:00 e 23:59
                    if (isValid && ts.TotalMinutes < 1440)
                    {
                        // A new or first value goes to Valore, whose change callback rewrites
                        // Texts; for example, "14:00" stores 840.
                        if (ts.TotalMinutes != Valore || Valore == null)
                        {
                            Valore = Convert.ToInt16(ts.TotalMinutes);
                        }
                        else
                        {
                            // The value is the same as before, so Valore does not change and its
                            // callback would not run. Texts is rewritten here to reformat the
                            // entry: typing "6" over 360 shows 06:00 again.
                            if (Valore != null)
                            {
                                TimeSpan time = TimeSpan.FromMinutes(Valore.Value);
                                Texts = time.ToString(@"hh\:mm");
                            }
                            else
                                Texts = string.Empty;
                        }
                    }
                    else
                    {
                        // Unparsable or out-of-range text is dropped, and the display goes back to
                        // the stored value, or to empty when there is none.
                        if (Valore != null)
                        {
                            TimeSpan time = TimeSpan.FromMinutes(Valore.Value);
                            Texts = time.ToString(@"hh\:mm");
                        }
                        else
                            Texts = string.Empty;
                    }
                }
                else
                {
                    // Clearing the box does not clear Valore; a stored value is shown again.
                    if (Valore != null)
                    {
                        TimeSpan time = TimeSpan.FromMinutes(Valore.Value);
                        Texts = time.ToString(@"hh\:mm");
                    }
                    else
                        Texts = string.Empty;
                }

                if (OnLostPickerFocus != null)
                {
                    OnLostPickerFocus(this, e);
                }

            }
            catch (ThrownException thwEx)
            {
                MessageBoxEx.ShowError(thwEx);
            }
            catch (Exception ex)
            {
                MessageBoxEx.ShowError(new ThrownException(ex.Message, ex));
            }

        }

        /// <summary>
        /// Gestisce l'input della textbox in caso di cancellazione di un carattere
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PART_TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Every key press resets the flag, so it only covers the text change that follows a
            // delete key.
            if (e.Key == Key.Back || e.Key == Key.Delete)
            {
                IsDeleted = true;
            }
            else
            {
                IsDeleted = false;
            }
        }


        /// <summary>
        /// gestisce la selezione del testo alla pressione del tasto del mouse.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PART_TextBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var textBox = sender as TextBox;
            // Swallowing the click that brings focus keeps the select-all done in GotFocus, which
            // the click would otherwise replace with a caret position.
            if (textBox != null && !textBox.IsKeyboardFocusWithin)
            {
                e.Handled = true;
                textBox.Focus();
            }
        }

        /// <summary>
        /// Imposta la textbox a fuoco
        /// </summary>
        public void GetFocus()
        {
            // Uses the part found in Loaded, so call it only after the control has loaded with a
            // template that provides PART_TextBox.
            PART_TextBox.Focus();
        }
        #endregion

    }
}
