/*
 * Criteria for filtering the user list. Every criterion except IsInit is nullable, so it can be
 * left unset.
 */
namespace SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Utenti
{
    /// <summary>
    /// Filtro dell'elenco utenti.
    /// </summary>
    public class UtenteListaFilter
    {
        public int? IdCentro { get; set; }
        public int? IdReparto { get; set; }
        /// <summary>
        /// A login type code, the same kind of value as UtenteLista.IdTipoLogin.
        /// </summary>
        public short? TipoLogin { get; set; }
        public bool? Amministratore { get; set; }
        public bool? Disabilitato { get; set; }
        public string Login { get; set; }
        public bool IsInit { get; set; }
    }
}
