namespace SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Common
{
    /// <summary>
    /// Moduli del programma: i valori sono i codici dei moduli.
    /// </summary>
    public enum ModuliEnum
    {
    }
}
