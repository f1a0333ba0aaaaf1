namespace SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Esami
{
    /// <summary>
    /// Gruppo di esami con le sue impostazioni.
    /// </summary>
    public class GruppoEsameImp
    {
    }
}
