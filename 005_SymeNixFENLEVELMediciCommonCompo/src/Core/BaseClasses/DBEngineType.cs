namespace SymeNix.FENLEVEL.Medici.CommonComponents.Core.BaseClasses
{
    /// <summary>
    /// Motore di database: il valore intero è il TipoDB (0 SQL Server, 2 Oracle).
    /// </summary>
    public enum DBEngineType
    {
        SQLServer = 0,
        ORACLE = 2,
        ORACLE_MANAGED_DATA_ACCESS = 3
    }
}
