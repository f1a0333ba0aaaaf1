/*
 * Handler signature that passes the sender and a ThrownException directly rather than an
 * EventArgs.
 */
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.MessageBox
{
    public delegate void OnSendErrorEventHandler(object sender, ThrownException error);
}
