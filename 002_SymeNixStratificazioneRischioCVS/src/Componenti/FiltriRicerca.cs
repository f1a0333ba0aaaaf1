/*
 * Holds patient search filters by surname, name, sex, fiscal code, risk class, birth date and
 * centre. Each setter stores the value and then raises PropertyChanged with the property's name,
 * so bound views refresh. The nullable risk, birth date and centre let those filters stay unset.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Anagrafica;

namespace SymeNix.StratificazioneRischioCV.ServerManager.Componenti
{
    public class FiltriRicerca : INotifyPropertyChanged
    {
        #region campi
        private string m_cognome;
        private string m_nome;
        private string m_sesso;
        private string m_codFiscale;
        private int? m_idRischioPaziente;
        private DateTime? m_DDN;
        private int? m_idCentro;

        #endregion
        #region proprieta'
        public string Cognome { get { return m_cognome; } set { m_cognome = value; OnPropertyChanged("Cognome"); } }
        public string Nome { get { return m_nome; } set { m_nome = value; OnPropertyChanged("Nome"); } }
        public string Sesso { get { return m_sesso; } set { m_sesso = value; OnPropertyChanged("Sesso"); } }
        public string CodFiscale { get { return m_codFiscale; } set { m_codFiscale = value; OnPropertyChanged("CodFiscale"); } }
        public int? IdRischioPaziente { get { return m_idRischioPaziente; } set { m_idRischioPaziente = value; OnPropertyChanged("IdRischioPaziente"); } }
        public DateTime? DDN { get { return m_DDN; } set { m_DDN = value; OnPropertyChanged("DDN"); } }
        public int? IdCentro { get { return m_idCentro; } set { m_idCentro = value; OnPropertyChanged("IdCentro"); } }
        /// <summary>
        /// Plain auto-property, so replacing this list raises no change notification, unlike the
        /// properties above.
        /// </summary>
        public List<ImpostazioniAnagrafica> ListaCampiAnag { get; set; }
        #endregion
        #region metodi

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises the event only when a handler is attached. The string passed must match the
        /// property name exactly, or bound views won't update.
        /// </summary>
        public void OnPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion
    }
}
