namespace SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Utenti
{
    /// <summary>
    /// Esito dell'accesso remoto: il token di sessione e l'utente.
    /// </summary>
    public class UtenteLoginResult
    {
        public string Token { get; set; }
        public UtenteLogin Utente { get; set; }
    }
}
