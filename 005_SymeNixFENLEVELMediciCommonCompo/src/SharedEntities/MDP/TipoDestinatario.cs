namespace SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.MDP
{
    /// <summary>
    /// Ruolo di chi compare in un messaggio.
    /// </summary>
    public enum TipoDestinatario
    {
        Mittente,
        Destinatario,
    }
}
