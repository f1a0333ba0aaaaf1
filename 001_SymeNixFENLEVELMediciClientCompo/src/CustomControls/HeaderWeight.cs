/*
 * Two weights: the lowercase bold is 0 and Normal is 1.
 */
namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.CustomControls
{
    public enum HeaderWeight
    {
        bold,
        Normal
    }
}
