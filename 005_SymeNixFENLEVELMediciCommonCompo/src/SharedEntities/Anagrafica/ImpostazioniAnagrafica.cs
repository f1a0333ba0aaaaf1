/*
 * Settings for one anagrafica field. ModelGenerator turns Nome and Tipo into a property of the
 * generated type.
 */
namespace SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Anagrafica
{
    /// <summary>
    /// Impostazione di un campo anagrafico (tabella AnagCampiDinamici).
    /// </summary>
    public class ImpostazioniAnagrafica
    {
        public int IdCampo { get; set; }

        public string Nome { get; set; }

        /// <summary>
        /// This is the database type name. ModelGenerator maps null or unknown names to string.
        /// </summary>
        public string Tipo { get; set; }

        public int Grandezza { get; set; }

        public bool Criptato { get; set; }

        public QueryRicercaPazienti? QueryRicerca { get; set; }
    }
}
