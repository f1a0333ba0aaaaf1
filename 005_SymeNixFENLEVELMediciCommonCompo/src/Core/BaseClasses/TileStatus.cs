namespace SymeNix.FENLEVEL.Medici.CommonComponents.Core.BaseClasses
{
    /// <summary>
    /// Stato di un riquadro della dashboard.
    /// </summary>
    public enum TileStatus
    {
        NOSTATUS,
        POSITIVE,
        NEUTRAL,
        NEGATIVE
    }
}
