namespace SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Complicanze
{
    /// <summary>
    /// Voce codificata di una scheda di prestazioni.
    /// </summary>
    public class SchedePrestazioniCodifica
    {
        public string Codice { get; set; }
        public string Descrizione { get; set; }
    }
}
