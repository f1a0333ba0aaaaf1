/*
 * An input control for a numeric value, held as an untyped Valore next to its ImpostazioniValori
 * settings. When a DoubleUpDownEx inside it rejects typed input, the handler posts an information
 * message to the shared notify area stating the allowed range. Any exception raised on the way is
 * shown through MessageBoxEx.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Complicanze;
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.MessageBox;
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.NotifyControl;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions;
using Xceed.Wpf.Toolkit.Core.Input;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.UserControls
{
    /// <summary>
    /// Interaction logic for UCValoreDouble.xaml
    /// </summary>
    public partial class UCValoreDouble : UserControl
    {
        public static readonly DependencyProperty ValoreProperty = DependencyProperty.Register("Valore", typeof(object), typeof(UCValoreDouble));

        public object Valore
        {
            get { return GetValue(ValoreProperty); }
            set { SetValue(ValoreProperty, value); }
        }
      
        public static readonly DependencyProperty ImpostazioniValoriProperty = DependencyProperty.Register("ImpostazioniValori", typeof(SchedePrestazioniImpostazione), typeof(UCValoreDouble));

        public SchedePrestazioniImpostazione ImpostazioniValori
        {
            get { return (SchedePrestazioniImpostazione)GetValue(ImpostazioniValoriProperty); }
            set { SetValue(ImpostazioniValoriProperty, value); }
        }



        public UCValoreDouble()
        {
            InitializeComponent();
        }

        private void UpDownBase_OnInputValidationError(object sender, InputValidationErrorEventArgs e)
        {
            try
            {
                var txtBox = sender as CustomControls.DoubleUpDownEx;
                // When the sender is of another type or there is no notify area, nothing is shown.
                if ((txtBox != null) && (Instances.Instance.NotifyArea != null))
                {

                    var minValore = txtBox.Minimum;
                    // A minimum below -1000 is reported as 0: with Minimum -99999 and Maximum 50
                    // the message states the range 0 to 50. A null minimum fails the comparison
                    // and stays null.
                    if (minValore < -1000 && minValore != null)
                    {
                        minValore = 0;

                    }
                    // The resources supply the title and a format string that receives the minimum
                    // as argument 0 and the maximum as argument 1.
                    Instances.Instance.NotifyArea.ShowMessage(
                        Properties.Resources.NOTIFY_TITLE_ELIMINAZIONE_COMPLICANZA,
                        String.Format(
                            Properties.Resources.NOTYFY_VALORE_COMPRESO,
                            minValore, txtBox.Maximum), NotifyMessage.IconTypes.Information);
                }
            }
            catch (ThrownException texc)
            {
                MessageBoxEx.ShowError(texc);
            }
            catch (Exception exc)
            {
                MessageBoxEx.ShowError(new ThrownException(exc.Message, exc));
            }
        }
    }
}
