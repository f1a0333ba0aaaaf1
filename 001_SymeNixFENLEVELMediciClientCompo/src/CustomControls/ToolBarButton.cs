using System.Windows.Controls;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.CustomControls
{
    /// <summary>
    /// Pulsante delle barre degli strumenti.
    /// </summary>
    public class ToolBarButton : Button
    {
    }
}
