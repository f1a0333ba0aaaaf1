namespace SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Attivita
{
    /// <summary>
    /// Tipo di attività registrata per un utente.
    /// </summary>
    public enum TipoAttivitaUtente
    {
        Login,
        Logout,
    }
}
