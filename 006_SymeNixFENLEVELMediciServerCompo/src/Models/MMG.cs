
/*
 * Plain property bag for ids and name strings, with no validation or logic.
 */
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Utenti;

namespace SymeNix.FENLEVEL.Medici.ServerComponents.Utenti.Models
{
    internal class MMG
    {
        public MMG() { }
        public int? IdMMG { get; set; }
        /// <summary>
        /// Set on its own; nothing here builds it from CognomeMMG and NomeMMG.
        /// </summary>
        public string Nominativo { get; set; }
        public string CognomeMMG { get; set; }
        public string NomeMMG { get; set; }
        public string CodFiscMMG { get; set; }
        public int? IdLogin { get; set; }
    }
}
