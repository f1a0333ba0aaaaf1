/*
 * A row of the Login table, with its operator record nested in LoginOperator.
 */
namespace SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Utenti
{
    /// <summary>
    /// Riga della tabella Login, con il suo operatore.
    /// </summary>
    public class LoginUtenteDB
    {
        public int IdLogin { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }
        public string Password2 { get; set; }
        public System.DateTime? DataPassword { get; set; }
        public string CodFiscale { get; set; }
        public int? IdCentro { get; set; }
        /// <summary>
        /// The flags are nullable shorts, as stored in the database. LoginOperatore and UtenteLogin
        /// carry them as bools instead.
        /// </summary>
        public short? Disabilitato { get; set; }
        public short? IdTipoLogin { get; set; }
        public short? Amministratore { get; set; }
        public int? IdReparto { get; set; }
        public short? AmmDisCreaUtenti { get; set; }
        public short? IdPermessiUtente { get; set; }
        public string Note { get; set; }
        public int IdLoginInput { get; set; }
        public System.DateTime DataInput { get; set; }
        /// <summary>
        /// The operator is nested as an object here, whereas LoginOperatore copies its fields flat.
        /// </summary>
        public Operator LoginOperator { get; set; }
    }
}
