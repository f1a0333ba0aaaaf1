/*
 * Extends PermessoDatoExt, keeping its inherited members, and adds an integer IdCentro that stays
 * 0 unless set.
 */
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Utenti;

namespace SymeNix.FENLEVEL.Medici.ServerComponents.Utenti.Models
{
    internal class PermessoDato2Ext: PermessoDatoExt
    {
        public PermessoDato2Ext()
            : base()
        {

        }
        public int IdCentro { get; set; }
    }
}
