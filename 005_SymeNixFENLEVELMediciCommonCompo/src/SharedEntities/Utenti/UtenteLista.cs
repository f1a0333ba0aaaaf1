/*
 * One row of the user list: the login, last access and password dates, and the administrator and
 * disabled flags. For department, login type and centre it holds both the id and the description.
 */
namespace SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Utenti
{
    /// <summary>
    /// Riga dell'elenco utenti.
    /// </summary>
    public class UtenteLista
    {
        public int IdLogin { get; set; }
        public string Login { get; set; }
        public System.DateTime? DataUltimoAccesso { get; set; }
        public System.DateTime? DataPassword { get; set; }
        public bool Amministratore { get; set; }
        public bool Disabilitato { get; set; }
        /// <summary>
        /// The description is paired with IdReparto below, so the row can be shown without another
        /// lookup.
        /// </summary>
        public string RepartoDescr { get; set; }
        public int? IdReparto { get; set; }
        public string TipoLoginDescr { get; set; }
        public short? IdTipoLogin { get; set; }
        public string CentroDescr { get; set; }
        public int? IdCentro { get; set; }
        public int? IdOper { get; set; }
        public string Nominativo { get; set; }
        public string Cognome { get; set; }
        public string Nome { get; set; }
    }
}
