/*
 * Declares one boolean query, CanLeavePage, for implementing types to answer.
 */
namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.BaseClasses
{
    public interface ICheckCanLeavePage
    {
        bool CanLeavePage();
    }
}
