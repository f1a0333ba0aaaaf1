namespace SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Complicanze
{
    /// <summary>
    /// Impostazioni di un valore di una scheda di prestazioni.
    /// </summary>
    public class SchedePrestazioniImpostazione
    {
    }
}
