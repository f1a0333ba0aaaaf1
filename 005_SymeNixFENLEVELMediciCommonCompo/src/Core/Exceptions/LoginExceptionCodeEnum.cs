namespace SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions
{
    /// <summary>
    /// Codici d'errore dell'accesso, inviati come testo (il nome è il protocollo).
    /// </summary>
    public enum LoginExceptionCodeEnum
    {
        ExpiredToken,
        LoginNonTrovato,
        PasswordErrata,
        LoginFallito,
        LDAPNonDefinito,
        LDAPNessunaRisposta,
        UserOPasswordErrati,
        TipoLDAPNonGestito,
        IdCentroMissing,
        LoginCentroNotFound,
        IdDisabilitato,
        LoginGiàEsistente,
        NOUTENTE_ERR,
        NOPASSWORD_ERR,
        NOOLDPASSWORD_ERR,
        NONUOVAPASSWORD_ERR,
        NOCONFERMAPASSWORD_ERR,
        CONFERMAPASSWORDERRATA_ERR,
        PASSWORDVECCHIAERRATA_ERR,
        PASSWORDUGUALE_ERR,
        PASSWORDCORTA_ERR,
        USER,
        PWD,
        Login_LDAPPlus_URLNotSet,
        Login_LDAPPlus_ErrorNoResponse,
        Login_LDAPPlus_NoData,
        Login_LDAPPlus_NoProfile,
        Login_LDAPPlus_ErrorLoginNotSaved,
        Login_LDAPPlus_ErrorWithoutMessage
    }
}
