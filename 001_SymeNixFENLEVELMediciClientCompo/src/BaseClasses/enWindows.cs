/*
 * Ten window identifiers numbered implicitly from zero, so WIN_ANAGRAFICA is 0 and
 * WIN_NUOVO_ALLEGATO is 9; inserting a member shifts the value of every later one.
 */
namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.BaseClasses
{
    public enum enWindows
    {
        WIN_ANAGRAFICA,
        WIN_CONTRATTOTERAPEUTICO_FOLLOWUP,
        WIN_CONTRATTOTERAPEUTICO_ESAMI,
        WIN_TARGETGLICEMICI,
        WIN_SCARICOGLUCOMETRI,
        WIN_GESTISCICLASSIFICAZIONI,
        WIN_TEMPLATENOTE,
        WIN_COMUNI,
        WIN_ALLEGATI,
        WIN_NUOVO_ALLEGATO
    }
}
