/*
 * Three header styles, Title 0, SubTitle 1 and SmallTitle 2, each with a Description equal to its
 * name.
 */
using System.ComponentModel;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.CustomControls
{
    public enum HeaderTypes
    {
        [Description("Title")]
        Title,
        [Description("SubTitle")]
        SubTitle,
        [Description("SmallTitle")]
        SmallTitle
    }
}
