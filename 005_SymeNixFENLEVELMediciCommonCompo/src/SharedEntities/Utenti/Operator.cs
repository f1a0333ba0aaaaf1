/*
 * A row of the Operatori table. It is linked to its login through IdLogin and appears nested in
 * LoginUtenteDB as LoginOperator.
 */
namespace SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Utenti
{
    /// <summary>
    /// Riga della tabella Operatori.
    /// </summary>
    public class Operator
    {
        public int IdOper { get; set; }
        public int IdLogin { get; set; }
        public string CodiceEmpam { get; set; }
        public string Codice { get; set; }
        public string Nominativo { get; set; }
        public string Cognome { get; set; }
        public string Nome { get; set; }
        public string Indirizzo { get; set; }
        public string Localita { get; set; }
        public string Telefono { get; set; }
        public string TelCell { get; set; }
        /// <summary>
        /// The name is lowercase "email", whereas LoginOperatore uses "Email". Case-sensitive
        /// serializers therefore see two different keys.
        /// </summary>
        public string email { get; set; }
        public short? TipoRapporto { get; set; }
        public int IdLoginInput { get; set; }
        public System.DateTime DataInput { get; set; }
    }
}
