namespace SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Anagrafica
{
    /// <summary>
    /// Impostazione di un campo anagrafico.
    /// </summary>
    public class ImpostazioniAnagrafica
    {
    }
}
