namespace SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Utenti
{
    /// <summary>
    /// Esito della modifica del proprio login.
    /// </summary>
    public enum RisultatiEditLoginUtente
    {
        Ok,
        InformazioniNonComplete,
        ErroreLDAPAccount,
    }
}
