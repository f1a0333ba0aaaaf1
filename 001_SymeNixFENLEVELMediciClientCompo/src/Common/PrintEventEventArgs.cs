/*
 * Carries the PrintWindows target and an optional content object from PrinterControl.Print to
 * handlers of its PrintRequest event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Common
{
    public class PrintEventEventArgs : EventArgs
    {
        public object Content { get; set; }
        public PrintWindows Window { get; set; }
        public PrintEventEventArgs(PrintWindows window, object content)
        {
            Window = window;
            Content = content;
        }
    }
}
