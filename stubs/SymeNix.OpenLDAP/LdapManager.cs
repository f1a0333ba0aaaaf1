// Stand-in for the SymeNix.OpenLDAP sign-in library, which can't be had here. It holds only the member that
// part 006 calls and answers in the reply format that 006 parses, from the small directory it is given in Users.
using System;
using System.Collections.Generic;
using System.Linq;

namespace SymeNix.OpenLDAP
{
    public class LdapUser
    {
        public string UserName;
        public string Password;
        public bool Enabled = true;
    }

    public class LdapManager
    {
        /// <summary>The directory the stand-in answers from.</summary>
        public static List<LdapUser> Users = new List<LdapUser>();

        /// <summary>
        /// Request "host|port|base|filter|user|password[|…]"; reply "OK|1" success, "OK|2" bad credentials,
        /// "OK|3" user not enabled, "OK|4" wrong settings.
        /// </summary>
        public string VB6CheckLdap(string request)
        {
            string[] fields = request.Split('|');
            if (fields.Length < 6 || fields.Take(4).Any(string.IsNullOrWhiteSpace)) return "OK|4";
            LdapUser user = Users.FirstOrDefault(u => string.Equals(u.UserName, fields[4], StringComparison.OrdinalIgnoreCase));
            if (user == null || user.Password != fields[5]) return "OK|2";
            return user.Enabled ? "OK|1" : "OK|3";
        }
    }
}
