/*
 * Adds a non-nullable IdLogin to PermessoDato; unlike the nullable ids elsewhere here, it defaults
 * to 0.
 */
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Utenti;

namespace SymeNix.FENLEVEL.Medici.ServerComponents.Utenti.Models
{
    internal class PermessoDatoExt: PermessoDato
    {
        public PermessoDatoExt() : base()
        {

        }

        public int IdLogin { get; set; }
    }
}
