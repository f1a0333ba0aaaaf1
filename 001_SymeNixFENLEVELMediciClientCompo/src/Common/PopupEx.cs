using System.Windows.Controls.Primitives;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Common
{
    /// <summary>
    /// Popup dei controlli a discesa.
    /// </summary>
    public class PopupEx : Popup
    {
    }
}
