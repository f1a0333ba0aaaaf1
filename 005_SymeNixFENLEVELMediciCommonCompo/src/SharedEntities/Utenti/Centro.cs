/*
 * One centre of the installation: its id, description and RTF text, municipality and region codes,
 * a diabetology indicator kept as int, and whether the PIN is shown at login.
 */
namespace SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Utenti
{
    /// <summary>
    /// Centro (struttura) dell'installazione.
    /// </summary>
    public class Centro
    {
        public int IdCentro { get; set; }
        public string Descrizione { get; set; }
        public string TestoRTF { get; set; }
        public string CodComune { get; set; }
        public string CodReg { get; set; }
        public int IsDiabetologia { get; set; }
        public bool ShowPinCodeLogin { get; set; }
    }
}
