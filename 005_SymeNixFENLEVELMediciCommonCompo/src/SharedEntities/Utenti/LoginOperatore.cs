/*
 * A login combined with its operator's details in a single flat object, plus the login's
 * enablements in other centres.
 */
namespace SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Utenti
{
    /// <summary>
    /// Login con i dati del suo operatore.
    /// </summary>
    public class LoginOperatore
    {
        /// <summary>
        /// IdLogin and IdOper are nullable here, unlike in LoginUtenteDB and Operator.
        /// </summary>
        public int? IdLogin { get; set; }
        public string Login { get; set; }
        public string Password2 { get; set; }
        public System.DateTime? DataPassword { get; set; }
        public string CodFiscale { get; set; }
        public int? IdCentro { get; set; }
        public int? IdReparto { get; set; }
        /// <summary>
        /// This holds a TipoUtente code, for example -1 for Amministratore.
        /// </summary>
        public short IdTipoLogin { get; set; }
        /// <summary>
        /// These flags are bools here. LoginUtenteDB stores the same values as nullable shorts.
        /// </summary>
        public bool Amministratore { get; set; }
        public bool Disabilitato { get; set; }
        public bool AmmDisCreaUtenti { get; set; }
        public short IdPermessiUtente { get; set; }
        public string Note { get; set; }
        public int? IdOper { get; set; }
        public string CodiceEmpam { get; set; }
        public string Codice { get; set; }
        public string Nominativo { get; set; }
        public string Cognome { get; set; }
        public string Nome { get; set; }
        public string Indirizzo { get; set; }
        public string Localita { get; set; }
        public string Telefono { get; set; }
        public string TelCell { get; set; }
        public string Email { get; set; }
        public short? TipoRapporto { get; set; }
        public int IdLoginInput { get; set; }
        public System.DateTime DataInput { get; set; }
        public bool IsIdCentroDefault { get; set; }
        /// <summary>
        /// Holds one LoginCentro for each centre other than IdCentro where this login is enabled.
        /// </summary>
        public System.Collections.Generic.List<LoginCentro> LoginAltriCentri { get; set; }
    }
}
