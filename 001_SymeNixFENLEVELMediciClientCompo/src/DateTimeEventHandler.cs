/*
 * Handler signature taking the sender and a DateTimeEventArgs from the _CustomControls namespace.
 */
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls._CustomControls;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls
{
    public delegate void DateTimeEventHandler(object sender, DateTimeEventArgs e);
}
