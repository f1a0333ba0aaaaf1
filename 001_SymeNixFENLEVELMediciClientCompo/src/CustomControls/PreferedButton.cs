/*
 * A Button with a SpaceSize thickness property that defaults to 5 left and right and 0 top and
 * bottom, and a declared PART_OpacityBorder template part.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.CustomControls
{
    [TemplatePart(Name = "PART_OpacityBorder", Type = typeof(Border))]
    public class PreferedButton : Button
    {
        public static readonly DependencyProperty SpaceSizeProperty =
            DependencyProperty.Register("SpaceSize", typeof(Thickness), typeof(PreferedButton), new PropertyMetadata((PropertyChangedCallback)null));

        public Thickness SpaceSize
        {
            get { return (Thickness)GetValue(SpaceSizeProperty); }
            set { SetValue(SpaceSizeProperty, value); }
        }

        public PreferedButton()
        {
            // Set as a local value, so it takes precedence over style setters for SpaceSize.
            SpaceSize = new Thickness(5, 0, 5, 0);
        }
    }
}
