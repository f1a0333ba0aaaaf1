using System;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls._CustomControls
{
    /// <summary>
    /// Dati dell'evento TemplateNotaCommand.
    /// </summary>
    public class TemplateNotaCommandEventArgs : EventArgs
    {
    }
}
