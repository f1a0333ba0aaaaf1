/*
 * Handler signature taking the sender and a ContentNavigationEventArgs payload.
 */
namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.BaseClasses
{
    public delegate void OnNavigateToEventHandler(object sender, ContentNavigationEventArgs e);
}
