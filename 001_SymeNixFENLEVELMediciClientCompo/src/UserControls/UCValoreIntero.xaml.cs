/*
 * A user control for an integer value with two dependency properties, the untyped Valore and its
 * ImpostazioniValori settings. Both are registered without metadata, so they are null until bound
 * or set.
 */
using System.Windows;
using System.Windows.Controls;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Complicanze;
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.MessageBox;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.UserControls
{
    /// <summary>
    /// Interaction logic for UCValoreIntero.xaml
    /// </summary>
    public partial class UCValoreIntero : UserControl
    {
        /// <summary>
        /// Registered as object rather than a numeric type, so any value, including null, can be
        /// stored without a cast.
        /// </summary>
        public static readonly DependencyProperty ValoreProperty = DependencyProperty.Register("Valore", typeof(object), typeof(UCValoreIntero));

        public object Valore
        {
            get { return GetValue(ValoreProperty); }
            set { SetValue(ValoreProperty, value); }
        }

        public static readonly DependencyProperty ImpostazioniValoriProperty = DependencyProperty.Register("ImpostazioniValori", typeof(SchedePrestazioniImpostazione), typeof(UCValoreIntero));

        public SchedePrestazioniImpostazione ImpostazioniValori
        {
            get { return (SchedePrestazioniImpostazione)GetValue(ImpostazioniValoriProperty); }
            set { SetValue(ImpostazioniValoriProperty, value); }
        }


        public UCValoreIntero()
        {
            InitializeComponent();
        }
    }
}
