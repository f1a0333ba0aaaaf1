namespace SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.AccessControl
{
    /// <summary>
    /// Esito di un'operazione con il fornitore di identità.
    /// </summary>
    public class EsitoOperazioneAssertion
    {
        public bool IsOK { get; set; }
        public string Errore { get; set; }
        public string SAMLAssertionBase64 { get; set; }
    }
}
