/*
 * A control for choosing a state. Its list of choices, ListaStati, is filled on Loaded from the
 * shared Instances.Instance.CodificheAnagrafica lookup under the key "statoComplicanza", and Stato
 * holds the selected code as a nullable short. Any failure while loading is shown through
 * MessageBoxEx instead of leaving the event handler.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Anagrafica;
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.MessageBox;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.UserControls
{
    /// <summary>
    /// Interaction logic for UCStato.xaml
    /// </summary>
    public partial class UCStato : UserControl
    {
        public static readonly DependencyProperty StatoProperty = DependencyProperty.Register("Stato", typeof(short?), typeof(UCStato));

        public short? Stato
        {
            get { return (short?)GetValue(StatoProperty); }
            set { SetValue(StatoProperty, value); }
        }

        public static readonly DependencyProperty ListaStatiProperty = DependencyProperty.Register("ListaStati", typeof(List<CodificaAnagrafica>), typeof(UCStato));

        public List<CodificaAnagrafica> ListaStati
        {
            get { return (List<CodificaAnagrafica>)GetValue(ListaStatiProperty); }
            set { SetValue(ListaStatiProperty, value); }
        }

        public UCStato()
        {
            InitializeComponent();
            Loaded += WinGestioneNota_Loaded;
        }

        private void WinGestioneNota_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Skipped in the designer, so rendering at design time does not read the shared
                // lookup.
                if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
                    return;

                ListaStati = Instances.Instance.CodificheAnagrafica["statoComplicanza"];
            }
            catch (ThrownException texc)
            {
                MessageBoxEx.ShowError(texc);
            }
            catch (Exception exc)
            {
                // Other exceptions are wrapped with the same message, so MessageBoxEx.ShowError
                // receives a ThrownException in both branches.
                MessageBoxEx.ShowError(new ThrownException(exc.Message, exc));
            }
        }
    }
}
