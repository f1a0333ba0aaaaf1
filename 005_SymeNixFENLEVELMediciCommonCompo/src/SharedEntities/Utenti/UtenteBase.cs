namespace SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Utenti
{
    /// <summary>
    /// Utente con il suo nominativo.
    /// </summary>
    public class UtenteBase
    {
        public int IdLogin { get; set; }
        public string Nominativo { get; set; }
    }
}
