/*
 * Models a risk stratification evaluation for one patient: the score and its date, who entered it
 * and at which centre, an alert text, and the clinical evidence behind it. Evidence comes as coded
 * records (SchedeCodificheDati), drug records (FarmaciDati), numeric measurements (ValoriNumDati)
 * or descriptive items (SDRCDettaglioValutazione). Most of these carry a FuoriTarget flag, and the
 * measurement and descriptive types also carry a DatoVecchio flag. The score's label uses the same
 * 0 to 3 mapping as the patient registry record.
 */
using System;
using System.Collections.ObjectModel;

// ReSharper disable InconsistentNaming
#pragma warning disable IDE1006 // Naming Styles
#pragma warning disable IDE0044 // Aggiungi modificatore di sola lettura
#pragma warning disable IDE0060 // Rimuovi il parametro non utilizzato
#pragma warning disable CS1570 // Problema nei commenti XML
#pragma warning disable CA2237 // Aggiungi ISerializable alla serializzabilità del tipo
#pragma warning disable CS0219 // La variabile è assegnata ma il suo valore non viene mai usato

namespace SymeNix.StratificazioneRischioCV.ServerManager.Componenti
{
    public class SDRCValutazioni
    {
        public int IdAna { get; set; }
        public DateTime DataScore { get; set; }
        public int Score { get; set; }
        /// <summary>
        /// Mirrors Anagrafica.RischioPaziente. A score outside 0 to 3 gives an empty label, so both
        /// mappings must be changed together.
        /// </summary>
        public string RischioPaziente => Score switch
        {
            0 => "Non calcolabile",
            1 => "Moderate Risk",
            2 => "High Risk",
            3 => "Very High Risk",
            _ => "",
        };
        public int IdLoginInput { get; set; }
        public DateTime DataInput { get; set; }
        public int IdCentro { get; set; }
        public string Alert { get; set; }
        public int VecchioScore { get; set; }
        public int MajorRiskPresenti { get; set; }
        /// <summary>
        /// Evidence that may come from several records is a collection, while single measurements
        /// hold one object. Nothing here initialises them, so each may be null.
        /// </summary>
        public ObservableCollection<SchedeCodificheDati> CVD { get; set; }
        public ValoriNumDati Proteinuria { get; set; }
        public ValoriNumDati eGFR { get; set; }
        public ObservableCollection<SchedeCodificheDati> IpertrofiaVentricolareSinistra { get; set; }
        public ObservableCollection<SchedeCodificheDati> Retinopatia { get; set; }
        public SchedeCodificheDati NoRetinopatia { get; set; }
        public ObservableCollection<FarmaciDati> Ipertensione { get; set; }
        public ValoriNumDati PAS { get; set; }
        public ValoriNumDati PAD { get; set; }
        public ObservableCollection<FarmaciDati> Dislipidemia { get; set; }
        public ValoriNumDati LDL { get; set; }
        public ValoriNumDati BMI { get; set; }
        public ValoriNumDati HbA1c { get; set; }
        public SDRCDettaglioValutazione Fumo { get; set; }
        public int Eta { get; set; }
        /// <summary>
        /// Kept apart from Eta, so the age and whether it falls in target are stored independently.
        /// </summary>
        public bool EtaTarget { get; set; }
        public AnamnesiDiabetologica Diabete { get; set; }
        public SDRCDettaglioValutazione EarlyOnsetT1DMLongDuration { get; set; }
    }
    /// <summary>
    /// Descriptive evidence item with a text value. Its Data is nullable, unlike the dates on
    /// numeric and coded records.
    /// </summary>
    public class SDRCDettaglioValutazione
    {

        public DateTime? Data { get; set; }
        public string Descrizione { get; set; }
        public string Dato { get; set; }
        /// <summary>
        /// indica se non rientra nei valori per cui ho stratificato il rischio
        /// </summary>
        public Boolean FuoriTarget { get; set; }
        /// <summary>
        /// indica se è un dato vecchio
        /// </summary>
        public Boolean DatoVecchio { get; set; }
    }

    /// <summary>
    /// Same nullable date and flags as SDRCDettaglioValutazione, but without description or value.
    /// </summary>
    public class SDRCDettagliValutazione
    {
        public DateTime? Data { get; set; }
        /// <summary>
        /// indica se non rientra nei valori per cui ho stratificato il rischio
        /// </summary>
        public Boolean FuoriTarget { get; set; }
        /// <summary>
        /// indica se è un dato vecchio
        /// </summary>
        public Boolean DatoVecchio { get; set; }
    }

    /// <summary>
    /// Bare description and value pair with no date or flags.
    /// </summary>
    public class Dettaglio
    {
        public string Descrizione { get; set; }
        public string Dato { get; set; }
    }
    /// <summary>
    /// One numeric measurement with its unit and code kept as separate strings.
    /// </summary>
    public class ValoriNumDati
    {
        public string Descrizione { get; set; }
        public string UM { get; set; }
        public string CodiceAMD { get; set; }

        public int IdValore { get; set; }
        public DateTime Data { get; set; }
        /// <summary>
        /// Stored as a Double, so the unit in UM is needed to read it.
        /// </summary>
        public Double Valore { get; set; }
        /// <summary>
        /// indica se non rientra nei valori per cui ho stratificato il rischio
        /// </summary>
        public Boolean FuoriTarget { get; set; }
        /// <summary>
        /// indica se è un dato vecchio
        /// </summary>
        public Boolean DatoVecchio { get; set; }
    }
}
