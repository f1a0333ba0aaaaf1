/*
 * Identity for a logged-in session. On creation it gets a fresh random Token, LastRequest set to
 * now and an expiry 60 minutes ahead, all in local time. Instances keys its user table by Token.
 */
using System;
using System.Security.Principal;

namespace SymeNix.FENLEVEL.Medici.ServerComponents.ServerInstances
{
    public class BaseIdentity : GenericIdentity
    {
        public object LoginResult { get; set; }
        public DateTime LastRequest { get; set; }
        public Guid Token { get; set; }
        public DateTime TokenExpireDate { get; set; }
        public CommonComponents.SharedEntities.Utenti.UtenteLogin Utente { get; set; }

        public BaseIdentity(string name, string type)
            : base(name, type)
        {
            Token = Guid.NewGuid();
            TokenExpireDate = DateTime.Now.AddMinutes(60);
            LastRequest = DateTime.Now;
        }
    }
}
