/*
 * A user control with the same pair of dependency properties as UCValoreIntero and UCValoreDouble:
 * Valore, typed as object, and ImpostazioniValori. Neither has metadata, so both start as null and
 * no change callback runs.
 */
using System.Windows;
using System.Windows.Controls;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Complicanze;
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.MessageBox;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.UserControls
{
    /// <summary>
    /// Interaction logic for UCValoreReadOnly.xaml
    /// </summary>
    public partial class UCValoreReadOnly : UserControl
    {
        public static readonly DependencyProperty ValoreProperty = DependencyProperty.Register("Valore", typeof(object), typeof(UCValoreReadOnly));

        public object Valore
        {
            get { return GetValue(ValoreProperty); }
            set { SetValue(ValoreProperty, value); }
        }

        /// <summary>
        /// Registered against UCValoreReadOnly as owner, so the same property name can be
        /// registered by the other value controls without clashing.
        /// </summary>
        public static readonly DependencyProperty ImpostazioniValoriProperty = DependencyProperty.Register("ImpostazioniValori", typeof(SchedePrestazioniImpostazione), typeof(UCValoreReadOnly));

        public SchedePrestazioniImpostazione ImpostazioniValori
        {
            get { return (SchedePrestazioniImpostazione)GetValue(ImpostazioniValoriProperty); }
            set { SetValue(ImpostazioniValoriProperty, value); }
        }
        public UCValoreReadOnly()
        {
            InitializeComponent();
        }
    }
}
