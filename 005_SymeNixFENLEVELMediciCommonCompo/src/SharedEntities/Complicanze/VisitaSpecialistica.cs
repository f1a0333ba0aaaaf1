namespace SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Complicanze
{
    /// <summary>
    /// Visita specialistica.
    /// </summary>
    public class VisitaSpecialistica
    {
    }
}
