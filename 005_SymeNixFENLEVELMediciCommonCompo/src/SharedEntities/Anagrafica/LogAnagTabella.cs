namespace SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Anagrafica
{
    /// <summary>
    /// Voce del registro delle modifiche anagrafiche.
    /// </summary>
    public class LogAnagTabella
    {
    }
}
