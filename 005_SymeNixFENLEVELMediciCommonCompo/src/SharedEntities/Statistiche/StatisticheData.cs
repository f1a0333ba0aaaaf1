namespace SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Statistiche
{
    /// <summary>
    /// Dati delle statistiche del client.
    /// </summary>
    public class StatisticheData
    {
    }
}
