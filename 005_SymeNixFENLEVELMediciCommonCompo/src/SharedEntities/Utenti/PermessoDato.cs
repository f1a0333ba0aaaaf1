namespace SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Utenti
{
    /// <summary>
    /// Permesso di lettura, inserimento, modifica ed eliminazione su un oggetto (-1 sì, 0 no).
    /// </summary>
    public class PermessoDato
    {
        public int IdPo { get; set; }
        public int? Lettura { get; set; }
        public int? Inserimento { get; set; }
        public int? Modifica { get; set; }
        public int? Eliminazione { get; set; }
        public int? IdScheda { get; set; }
    }
}
