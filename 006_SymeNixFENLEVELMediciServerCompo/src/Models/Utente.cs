/*
 * Extends UtenteLogin with a nullable password date, two password strings and a nullable short
 * Specializzando, all plain settable properties.
 */
using System;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Utenti;

namespace SymeNix.FENLEVEL.Medici.ServerComponents.Utenti.Models
{
    internal class Utente : UtenteLogin
    {
        public Utente()
            : base()
        {

        }

        public DateTime? DataPassword { get; set; }

        public string Password { get; set; }
        public string Password2 { get; set; }

        public short? Specializzando { get; set; }
    }
}
