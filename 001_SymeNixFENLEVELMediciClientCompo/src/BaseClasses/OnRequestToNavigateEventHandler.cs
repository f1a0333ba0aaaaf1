/*
 * A separate delegate type with the same ContentNavigationEventArgs signature as
 * OnNavigateToEventHandler.
 */
namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.BaseClasses
{
    public delegate void OnRequestToNavigateEventHandler(object sender, ContentNavigationEventArgs e);
}
