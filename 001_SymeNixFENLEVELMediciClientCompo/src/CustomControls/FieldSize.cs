/*
 * Three field sizes valued 0 to 2, from Small to Large, each with a Description equal to its name.
 */
using System.ComponentModel;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.CustomControls
{
    public enum FieldSize
    {
        [Description("Small")]
        Small,
        [Description("Medium")]
        Medium,
        [Description("Large")]
        Large
    }
}
