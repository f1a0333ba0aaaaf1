/*
 * Six filter choices valued 0 to 5, with Scheda first and Tutte last.
 */
namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls
{
    public enum ICD9CMFiltratoType
    {
        Scheda, 
        Favoriti,
        Malattie,
        Interventi,
        CodiciV,
        Tutte
    }
}
