/*
 * Exposes Print, which raises PrintRequest with the chosen window and content so a handler can do
 * the printing; with no subscribers, Print does nothing.
 */
using System.Windows;
using System.Windows.Controls;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Common
{
    public class PrinterControl : FrameworkElement
    {
        public event PrintEventHandler PrintRequest;

        public void Print(PrintWindows window, object content = null)
        {
            if (PrintRequest != null) PrintRequest(this, new PrintEventEventArgs(window, content));
        }
    }
}
