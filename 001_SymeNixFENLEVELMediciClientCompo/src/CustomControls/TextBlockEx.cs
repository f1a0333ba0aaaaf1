/*
 * TextBlock subclass that adds a TextBlockType dependency property that styles and triggers can
 * read. Its static constructor points WPF at a default style keyed to this type.
 */
using System.Windows;
using System.Windows.Controls;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.CustomControls
{
    public class TextBlockEx : TextBlock
    {
        #region DependecyProperty per TextBlock custom
        public static readonly DependencyProperty TextBlockTypeProperty =
            DependencyProperty.Register("TextBlockType", typeof(TextBlockTypes), typeof(TextBlockEx), new PropertyMetadata(null));

        public TextBlockTypes TextBlockType
        {
            get { return (TextBlockTypes)GetValue(TextBlockTypeProperty); }
            set
            {
                SetValue(TextBlockTypeProperty, value);
            }
        }
        #endregion

        /// <summary>
        /// Without this override the control would take the plain TextBlock style instead of one
        /// keyed to TextBlockEx.
        /// </summary>
        static TextBlockEx()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TextBlockEx), new FrameworkPropertyMetadata(typeof(TextBlockEx)));
        }
    }
}
