using System;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls._CustomControls
{
    /// <summary>
    /// Dati dell'evento ClassificazioneCommand.
    /// </summary>
    public class ClassificazioneCommandEventArgs : EventArgs
    {
    }
}
