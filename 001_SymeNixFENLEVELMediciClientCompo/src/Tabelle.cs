/*
 * Nine table identifiers valued 0 to 8 by position, with SchedeDatiDescrittivi as 0; reordering
 * the members changes their numeric values.
 */
namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls
{
    public enum Tabelle
    {
        SchedeDatiDescrittivi,
        SchedeCodificheDati,
        SchedePrestazioniDati,
        ValoriNumDati,
        FarmaciDatiDescr,
        FarmaciDiabeteDati,
        FarmaciDati,
        FarmaciDiabeteDatiMicroinf,
        FarmaciDiabeteDatiCalcBoli,
    }
}
