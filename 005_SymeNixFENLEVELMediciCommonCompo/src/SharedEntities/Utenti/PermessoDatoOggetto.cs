/*
 * A permission on one object of a module. It forms a tree through ListaPermessiFigli.
 */
namespace SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Utenti
{
    /// <summary>
    /// Permesso su un oggetto di un modulo, con i permessi figli.
    /// </summary>
    public class PermessoDatoOggetto : PermessoDato
    {
        public int IdLogin { get; set; }
        public int? IdCentro { get; set; }
        public string Modulo { get; set; }
        public string Oggetto { get; set; }
        public System.Collections.Generic.List<PermessoDatoOggetto> ListaPermessiFigli { get; set; }

        /// <summary>
        /// Creates the child list on first use, then appends all the given children. Duplicates are
        /// kept, and a null argument makes AddRange throw ArgumentNullException.
        /// </summary>
        public void AddPermessoFiglio(System.Collections.Generic.List<PermessoDatoOggetto> figli)
        {
            if (ListaPermessiFigli == null)
            {
                ListaPermessiFigli = new System.Collections.Generic.List<PermessoDatoOggetto>();
            }
            ListaPermessiFigli.AddRange(figli);
        }
    }
}
