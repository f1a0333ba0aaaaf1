/*
 * Content control with no logic of its own; its static constructor makes WPF use a default style
 * keyed to this type.
 */
using System.Windows;
using System.Windows.Controls;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.CustomControls
{
    public class ShadowedBorder : ContentControl
    {
        static ShadowedBorder()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ShadowedBorder), new FrameworkPropertyMetadata(typeof(ShadowedBorder)));
        }
    }
}
