/*
 * Handler signature taking the sender and a DateRangeSelectedEventArgs payload.
 */
namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.CustomControls
{
    public delegate void DateRangeEventHandler(object sender, DateRangeSelectedEventArgs e);
}
