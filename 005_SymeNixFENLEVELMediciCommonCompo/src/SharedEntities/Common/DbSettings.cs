namespace SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Common
{
    /// <summary>
    /// Impostazioni generali del database (tabella Settings).
    /// </summary>
    public class DbSettings
    {
        public string Language { get; set; }

        public int DimensioneMaxAllegatiMB { get; set; }
    }
}
