namespace SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Common
{
    /// <summary>
    /// Impostazione di una funzione di un modulo per un centro (0 tutti).
    /// </summary>
    public class ImpostazioneModulo
    {
        public short IdFunzione { get; set; }
        public short IdScelta { get; set; }
        public string ValoreStr { get; set; }
        public string Testo { get; set; }
        public int IdCentro { get; set; }
    }
}
