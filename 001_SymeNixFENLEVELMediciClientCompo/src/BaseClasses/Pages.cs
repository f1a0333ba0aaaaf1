/*
 * Five page identifiers valued zero through four by position, TEST_PAGE first.
 */
namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.BaseClasses
{
    public enum Pages
    {
        TEST_PAGE,
        EMPTY_PAGE,
        SAME_PAGE,
        PAGE_LOGIN,
        PAGE_STRATIFICAZIONE_RISCHIO_CV
    }
}
