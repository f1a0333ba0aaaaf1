namespace SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Utenti
{
    /// <summary>
    /// Utente autenticato.
    /// </summary>
    public class UtenteLogin
    {
        public int IdLogin { get; set; }

        public int? IdCentro { get; set; }
    }
}
