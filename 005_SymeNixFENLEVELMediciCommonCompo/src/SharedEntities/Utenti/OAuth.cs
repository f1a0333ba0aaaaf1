/*
 * The token service's answer at login: the access and refresh tokens, the password and LDAP status
 * flags kept as strings, and the expiry time.
 */
namespace SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Utenti
{
    /// <summary>
    /// Risposta del servizio di token (OAuth) all'accesso.
    /// </summary>
    public class OAuth
    {
        public string access_token { get; set; }
        public string refresh_token { get; set; }
        public string forzaCambioPassword { get; set; }
        public string passwordScaduta { get; set; }
        public string ldapOkWithMessage { get; set; }
        public string statusMessageLDAP { get; set; }
        /// <summary>
        /// This is null when no expiry is set.
        /// </summary>
        public System.DateTimeOffset? ExpiresOn { get; set; }
    }
}
