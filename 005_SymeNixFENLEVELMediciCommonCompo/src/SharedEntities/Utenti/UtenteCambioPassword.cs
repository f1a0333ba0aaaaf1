/*
 * A password change request for one login: the old password, the new one, and its confirmation.
 */
namespace SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Utenti
{
    /// <summary>
    /// Richiesta di cambio password.
    /// </summary>
    public class UtenteCambioPassword
    {
        public int IdLogin { get; set; }
        public string OldPassword { get; set; }
        public string NuovaPassword { get; set; }
        public string ConfermaPassword { get; set; }
    }
}
