namespace SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Utenti
{
    /// <summary>
    /// Utente autenticato, con i dati del suo login e del centro in cui è entrato.
    /// </summary>
    public class UtenteLogin
    {
        public int IdLogin { get; set; }
        public string Login { get; set; }
        public int? IdCentro { get; set; }
        public string DescrizioneCentro { get; set; }
        public int? IdReparto { get; set; }
        public short IdTipoLogin { get; set; }
        public bool Amministratore { get; set; }
        public bool AmmDisCreaUtenti { get; set; }
        public bool Disabilitato { get; set; }
        public short IdPermessiUtente { get; set; }
        public int? IdOper { get; set; }
        public string Nominativo { get; set; }
        public string Cognome { get; set; }
        public string Nome { get; set; }
        public string CodFiscale { get; set; }
        public string Codice { get; set; }
        public string Note { get; set; }
        public string EventiAbilitati { get; set; }
        public string sUserAuth { get; set; }
        public ScoreQCentro ScoreQCentro { get; set; }
        public System.Collections.Generic.List<PermessoDato> ListaPermessoDato { get; set; }
        public string LdapPwd { get; set; }
        public System.DateTime LastRequest { get; set; }
        public OAuth OAuth { get; set; }
        /// <summary>
        /// La sessione è terminata e l'utente deve rientrare.
        /// </summary>
        public bool Logout { get; set; }
        public string SAMLAssertion { get; set; }

        public bool IsAdmin => Amministratore;

        /// <summary>
        /// Il login di tipo amministratore (-1).
        /// </summary>
        public bool IsSuperAdmin => IdTipoLogin == -1;
    }
}
