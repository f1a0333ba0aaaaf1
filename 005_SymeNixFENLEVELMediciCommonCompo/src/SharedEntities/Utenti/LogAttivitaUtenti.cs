/*
 * One entry of the user activity log: which login, in which centre, when, whether it was a Login
 * or a Logout, and the client's IP address and operating system.
 */
namespace SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Utenti
{
    /// <summary>
    /// Voce del registro delle attività degli utenti.
    /// </summary>
    public class LogAttivitaUtenti
    {
        public int IdLogin { get; set; }
        public int IdCentro { get; set; }
        public System.DateTime Data { get; set; }
        public Attivita.TipoAttivitaUtente TipoAttivita { get; set; }
        public string IndirizzoIP { get; set; }
        public string SistemaOperativo { get; set; }
    }
}
