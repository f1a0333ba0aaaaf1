namespace SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Anagrafica
{
    /// <summary>
    /// Voce codificata di un campo anagrafico.
    /// </summary>
    public class CodificaAnagrafica
    {
        public short? IdCodifica { get; set; }
        public string Codice { get; set; }
        public string Descrizione { get; set; }
    }
}
