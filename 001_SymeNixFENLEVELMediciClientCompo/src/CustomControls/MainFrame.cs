using System.Windows.Controls;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.CustomControls
{
    /// <summary>
    /// Frame che ospita le pagine del programma.
    /// </summary>
    public class MainFrame : Frame
    {
    }
}
