/*
 * Style selector that maps a FieldSpace's FieldSize to one of three styles set as properties.
 * FieldSpace calls it on itself to pick its own Style.
 */
using System.Windows;
using System.Windows.Controls;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.CustomControls
{
    public class FieldSizeSelector : StyleSelector
    {
        public Style SmallTemplate { get; set; }
        public Style MediumTemplate { get; set; }
        public Style LargeTemplate { get; set; }

        public override Style SelectStyle(object item, DependencyObject container)
        {
            var fieldSpace = item as FieldSpace;
            // Any item that is not a FieldSpace, and any size outside the three handled values,
            // falls back to MediumTemplate.
            if (fieldSpace == null) return MediumTemplate;
            
            switch (fieldSpace.FieldSize)
            {
                case FieldSize.Large:
                    return LargeTemplate;
                case FieldSize.Medium:
                    return MediumTemplate;
                case FieldSize.Small:
                    return SmallTemplate;
                default:
                    return MediumTemplate;
            }
        }
    }
}
