/*
 * A TextBlock for headings that adds three properties, HeaderType, CharacterCasing and
 * HeaderWeight, for its style to read. It looks up its own default style by type and makes every
 * new instance bold.
 */
using System.Windows;
using System.Windows.Controls;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.CustomControls
{
    /// <summary>
    /// Class <c>Header</c> è un TextBlock per le intestazioni.
    /// </summary>
    public class Header : TextBlock
    {
        /// <summary>
        /// Registered without metadata, so until it is set it holds the default value of
        /// HeaderTypes.
        /// </summary>
        public static readonly DependencyProperty HeaderTypeProperty = DependencyProperty.Register("HeaderType", typeof(HeaderTypes), typeof(Header));
        public HeaderTypes HeaderType
        {
            get { return (HeaderTypes)GetValue(HeaderTypeProperty); }
            set { SetValue(HeaderTypeProperty, value); }
        }

        public static readonly DependencyProperty CharacterCasingProperty = DependencyProperty.Register("CharacterCasing", typeof(CharacterCasing), typeof(Header));
        public CharacterCasing CharacterCasing
        {
            get { return (CharacterCasing)GetValue(CharacterCasingProperty); }
            set { SetValue(CharacterCasingProperty, value); }
        }

        public static readonly DependencyProperty HeaderWeightProperty = DependencyProperty.Register("HeaderWeight", typeof(HeaderWeight), typeof(Header));
        public HeaderWeight HeaderWeight
        {
            get { return (HeaderWeight)GetValue(HeaderWeightProperty); }
            set { SetValue(HeaderWeightProperty, value); }
        }

        public Header()
        {
            // This is set as a local value, which in WPF precedence wins over style setters. A
            // style therefore cannot change the weight unless the caller sets it again.
            HeaderWeight = HeaderWeight.bold;
        }

        static Header()
        {
            // Points the default style key at Header, so the theme style for this type is used
            // instead of the TextBlock one.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Header), new FrameworkPropertyMetadata(typeof(Header)));
        }
    }
}
