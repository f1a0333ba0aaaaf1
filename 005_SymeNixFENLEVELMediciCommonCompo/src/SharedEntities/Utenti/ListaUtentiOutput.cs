namespace SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Utenti
{
    /// <summary>
    /// Elenco utenti con i tipi di login per il filtro.
    /// </summary>
    public class ListaUtentiOutput
    {
        public System.Collections.Generic.List<LoginTipo> ListaLoginTipi { get; set; }
        public System.Collections.Generic.List<UtenteLista> ListaUtenti { get; set; }
    }
}
