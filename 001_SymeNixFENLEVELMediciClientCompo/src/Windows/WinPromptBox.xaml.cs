/*
 * A prompt dialog that shows a title, a message, a question icon and a text field filled in with
 * an old value, with an optional maximum length. When loaded it plays the system question sound
 * and selects the field's text. OK and Cancel record Result, set DialogResult and close the
 * window. Result stays at its default, MessageBoxResult.None, if the window is closed any other
 * way.
 */
using System;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Common;
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.MessageBox;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Windows
{
    /// <summary>
    /// Class <c>WinPromptBox</c> è la view di dialogo di richiesta.
    /// </summary>
    public partial class WinPromptBox : Window
    {
        public static readonly DependencyProperty TitoloProperty = DependencyProperty.Register("Titolo", typeof(string), typeof(WinPromptBox));
        public string Titolo
        {
            get { return (string)GetValue(TitoloProperty); }
            set { SetValue(TitoloProperty, value); }
        }

        public static readonly DependencyProperty MessaggioProperty = DependencyProperty.Register("Messaggio", typeof(string), typeof(WinPromptBox));
        public string Messaggio
        {
            get { return (string)GetValue(MessaggioProperty); }
            set { SetValue(MessaggioProperty, value); }
        }

        public static readonly DependencyProperty ValoreProperty = DependencyProperty.Register("Valore", typeof(string), typeof(WinPromptBox));
        public string Valore
        {
            get { return (string)GetValue(ValoreProperty); }
            set { SetValue(ValoreProperty, value); }
        }

        public static readonly DependencyProperty MaxLengthProperty = DependencyProperty.Register("MaxLength", typeof(int?), typeof(WinPromptBox));
        public int? MaxLength
        {
            get { return (int?)GetValue(MaxLengthProperty); }
            set { SetValue(MaxLengthProperty, value); }
        }

        public static readonly DependencyProperty MessageImageSourceProperty = DependencyProperty.Register("MessageImageSource", typeof(ImageSource), typeof(WinPromptBox));
        public ImageSource MessageImageSource
        {
            get { return (ImageSource)GetValue(MessageImageSourceProperty); }
            set { SetValue(MessageImageSourceProperty, value); }
        }

        /// <summary>
        /// Backing field written only by the two button handlers and read-only to callers.
        /// </summary>
        private MessageBoxResult m_result;
        public MessageBoxResult Result
        {
            get { return m_result; }
        }

        public WinPromptBox(string text, string title, string valoreOld, int? maxLength)
        {
            InitializeComponent();

            Titolo = title;
            Messaggio = text;
            Valore = valoreOld;
            MaxLength = maxLength;

            // Converts the system question icon into a WPF ImageSource so it can be displayed.
            MessageImageSource = IconUtilities.ToImageSource(System.Drawing.SystemIcons.Question);
            Loaded += WinPromptBox_Loaded;
        }

        #region -METODI-

        private void WinPromptBox_Loaded(object sender, RoutedEventArgs e)
        {
            SystemSounds.Question.Play();
            // Focus and SelectAll together let the user type over the old value straight away.
            txtValue.Focus();
            txtValue.SelectAll();
        }

        private void ButtonOk_OnClick(object sender, RoutedEventArgs e) // Choose OK
        {
            m_result = MessageBoxResult.OK;
            // Setting DialogResult works only when the window was opened with ShowDialog, and it
            // makes ShowDialog return true.
            DialogResult = true;
            Close();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            // Runs once the native window handle has been created, before the window is shown.
            IconHelper.RemoveIcon(this);
        }

        private void ButtonCancel_OnClick(object sender, RoutedEventArgs e) // Choose Cancel
        {
            m_result = MessageBoxResult.Cancel;
            // ShowDialog then returns false, which matches Result being Cancel.
            DialogResult = false;
            Close();
        }

        #endregion
    }
}
