/*
 * Three button states: Normal is 0, Disabled is 1 and None is 2.
 */
namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.WindowEx
{
    public enum WindowButtonState
    {
        Normal,
        Disabled,
        None
    }
}
