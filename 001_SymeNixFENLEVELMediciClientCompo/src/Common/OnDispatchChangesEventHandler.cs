/*
 * Handler signature taking the sender and a DispatchChangesEventArgs payload.
 */
namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Common
{
    public delegate void OnDispatchChangesEventHandler(object sender, DispatchChangesEventArgs e);
}
