using System;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls._CustomControls
{
    /// <summary>
    /// Dati dell'evento DateTime.
    /// </summary>
    public class DateTimeEventArgs : EventArgs
    {
    }
}
