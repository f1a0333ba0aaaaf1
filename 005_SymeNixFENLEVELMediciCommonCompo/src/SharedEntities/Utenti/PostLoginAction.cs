namespace SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Utenti
{
    /// <summary>
    /// Azione che il client deve compiere dopo l'accesso.
    /// </summary>
    public enum PostLoginAction
    {
        ForzaAggiornaPassword,
        PASSWORDSCADUTA = ForzaAggiornaPassword,
        ChangePassword,
        LDAPOKWITHMESSAGE = ChangePassword,
        FORZACAMBIODATI,
    }
}
