
/*
 * Holds only the two password strings, named as on Utente, with no other user data.
 */
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Utenti;

namespace SymeNix.FENLEVEL.Medici.ServerComponents.Utenti.Models
{
    internal class UtentePassword
    {
        public UtentePassword()
        {
        }

        public string Password { get; set; }
        public string Password2 { get; set; }
    }
}
