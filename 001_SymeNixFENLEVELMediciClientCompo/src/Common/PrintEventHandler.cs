/*
 * Handler signature taking the sender and a PrintEventEventArgs payload.
 */
namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Common
{
    public delegate void PrintEventHandler(object sender, PrintEventEventArgs e);
}
