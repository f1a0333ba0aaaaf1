// Stand-in for the ETLDAPNet sign-in library (Active Directory, LDAPPlus and the COHESION identity provider),
// which can't be had here. It holds only the members that part 006 calls and answers in the reply formats that
// 006 parses, from the small directory it is given in Users (no real directory or identity provider is asked).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ETLDAPNet
{
    /// <summary>A user of the stand-in directory.</summary>
    public class DirectoryUser
    {
        public string UserName;
        public string Password;
        public string PinCode;
        public string Nome;
        public string Cognome;
        public string CodiceFiscale;
        public string Email;
        public string[] Profili = new string[0];
        /// <summary>Message of a forced password change ("OKWITHACTION").</summary>
        public string ChangePasswordMessage;
        public bool Disabled;
        public bool PasswordExpired;
    }

    public class ETLDAPNet
    {
        /// <summary>The directory the stand-in answers from.</summary>
        public static List<DirectoryUser> Users = new List<DirectoryUser>();

        internal static DirectoryUser Find(string userName) =>
            Users.FirstOrDefault(u => string.Equals(u.UserName, userName, StringComparison.OrdinalIgnoreCase));

        /// <summary>Request "user~password~connection text"; reply "OUTCOME|user|message".</summary>
        public string LoginLDAP(string request)
        {
            string[] fields = request.Split('~');
            if (fields.Length < 3 || string.IsNullOrWhiteSpace(fields[2])) return string.Empty;
            DirectoryUser user = Find(fields[0]);
            if (user == null || user.Password != fields[1]) return "KO|" + fields[0] + "|Credenziali non valide";
            if (user.Disabled) return "KOWITHACTION|" + fields[0] + "|Account disabilitato";
            if (user.ChangePasswordMessage != null) return "OKWITHACTION|" + fields[0] + "|" + user.ChangePasswordMessage;
            return "OK|" + fields[0];
        }

        /// <summary>Request "user~password~url"; reply "OK|NOME^…|COGNOME^…|FULLNAME^…|CF^…|EMAIL^…|PROFILO^CN=…" or "KO|code|text".</summary>
        public string LoginLDAPPlus(string request)
        {
            string[] fields = request.Split('~');
            if (fields.Length < 3 || string.IsNullOrWhiteSpace(fields[2])) return string.Empty;
            DirectoryUser user = Find(fields[0]);
            if (user == null || user.Password != fields[1]) return "KO|-1|Credenziali non valide";
            if (user.PasswordExpired) return "KO|-21|Password scaduta";
            return "OK|NOME^" + user.Nome + "|COGNOME^" + user.Cognome + "|FULLNAME^" + user.Cognome + " " + user.Nome +
                   "|CF^" + user.CodiceFiscale + "|EMAIL^" + user.Email + "|PROFILO" + string.Concat(user.Profili.Select(p => "^CN=" + p));
        }
    }

    public class EsitoOperazione
    {
        public bool IsOK { get; set; }
        public string SAMLAssertion { get; set; }
        public string Errore { get; set; }
    }

    public class UserDati
    {
        public UserDati(string pinCode, string password, string userName, string assertionBase64, int idLogin)
        {
            PinCode = pinCode; Password = password; UserName = userName; AssertionBase64 = assertionBase64; IdLogin = idLogin;
        }

        public string PinCode { get; }
        public string Password { get; }
        public string UserName { get; }
        public string AssertionBase64 { get; }
        public int IdLogin { get; }
    }

    public class IdentityProviderManager
    {
        private readonly string providerName;

        public IdentityProviderManager(string providerName) { this.providerName = providerName; }

        public EsitoOperazione Login(string pinCode, string password, string userName, string urlWsProxy, bool useWsProxy)
        {
            DirectoryUser user = ETLDAPNet.Find(userName);
            if (user == null || user.Password != password || (user.PinCode != null && user.PinCode != pinCode))
                return new EsitoOperazione { IsOK = false, Errore = "Autenticazione " + providerName + " fallita" };
            return new EsitoOperazione { IsOK = true, SAMLAssertion = Assertion(user.UserName) };
        }

        public EsitoOperazione RigeneraAssertion(UserDati user, string urlWsProxy, bool useWsProxy)
        {
            string expected = Assertion(user.UserName);
            if (ETLDAPNet.Find(user.UserName) == null || user.AssertionBase64 != expected)
                return new EsitoOperazione { IsOK = false, Errore = "Asserzione " + providerName + " non valida" };
            return new EsitoOperazione { IsOK = true, SAMLAssertion = expected };
        }

        private string Assertion(string userName) =>
            Convert.ToBase64String(Encoding.UTF8.GetBytes($"<Assertion Issuer=\"{providerName}\"><Subject>{userName}</Subject></Assertion>"));
    }
}
