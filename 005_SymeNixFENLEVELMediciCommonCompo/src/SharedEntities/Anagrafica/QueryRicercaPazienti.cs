namespace SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Anagrafica
{
    /// <summary>
    /// Modo di ricerca di un campo anagrafico: i valori sono i codici della colonna AnagCampiDinamici.QueryRicerca.
    /// </summary>
    public enum QueryRicercaPazienti
    {
    }
}
