/*
 * Three text block layouts valued 0 to 2: Normal, Wrapped and WrappedCenter.
 */
namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.CustomControls
{
    public enum TextBlockTypes
    {
        Normal,
        Wrapped,
        WrappedCenter
    }
}
