namespace SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Anagrafica
{
    /// <summary>
    /// Voce codificata di un campo anagrafico.
    /// </summary>
    public class CodificaAnagrafica
    {
    }
}
