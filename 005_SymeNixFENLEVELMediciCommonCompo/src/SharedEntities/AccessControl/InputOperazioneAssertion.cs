/*
 * Request sent to the identity provider: it carries the credentials and PIN, an optional Base64
 * assertion, the login id, and whether to go through the proxy service at UrlWsProxyService.
 */
namespace SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.AccessControl
{
    /// <summary>
    /// Richiesta al fornitore di identità.
    /// </summary>
    public class InputOperazioneAssertion
    {
        public string IdentityProvider { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string PinCode { get; set; }
        public string UrlWsProxyService { get; set; }
        /// <summary>
        /// The URL above is only used when this flag is set.
        /// </summary>
        public bool UseWsProxyService { get; set; }
        public string AssertionBase64 { get; set; }
        public int IdLogin { get; set; }
    }
}
