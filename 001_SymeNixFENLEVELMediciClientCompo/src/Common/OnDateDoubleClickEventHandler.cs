/*
 * Handler signature taking the sender and a DateDoubleClickEventArgs from the _CustomControls
 * namespace.
 */
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls._CustomControls;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Common
{
    public delegate void OnDateDoubleClickEventHandler(object sender, DateDoubleClickEventArgs e);
}
