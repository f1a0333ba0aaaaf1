/*
 * Three size states, Large 0, Small 1 and Hidden 2, each with a Description equal to its name.
 */
using System.ComponentModel;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls
{
    public enum ControlSize
    {
        [Description("Large")]
        Large,
        [Description("Small")]
        Small,
        [Description("Hidden")]
        Hidden
    }
}
