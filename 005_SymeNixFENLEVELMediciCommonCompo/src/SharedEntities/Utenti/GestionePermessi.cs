namespace SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Utenti
{
    /// <summary>
    /// Permessi di un utente o di un modello, con i centri.
    /// </summary>
    public class GestionePermessi
    {
        public System.Collections.Generic.List<System.Tuple<int, bool>> ListaInfoCentri { get; set; }
        public System.Collections.Generic.List<PermessoDatoOggetto> ListaPermessi { get; set; }
        public System.Collections.Generic.List<LoginTipoCentro> ListaLoginTipoCentro { get; set; }
    }
}
