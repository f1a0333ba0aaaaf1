/*
 * Separator whose Style is chosen by its FieldSizeSelector from its FieldSize value. The style is
 * picked in OnInitialized and again whenever FieldSize changes. Setting FieldSizeSelector alone
 * does not restyle, because only FieldSize has a change callback.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.CustomControls
{
    public class FieldSpace : Separator
    {
        public static readonly DependencyProperty FieldSizeProperty;
        public static readonly DependencyProperty FieldSizeSelectorProperty;

        public FieldSize FieldSize
        {
            get { return (FieldSize)GetValue(FieldSizeProperty); }
            set
            {
                SetValue(FieldSizeProperty, value);
            }
        }

        private static void FieldSizeChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var fieldSpace = d as FieldSpace;
            if (fieldSpace == null || fieldSpace.FieldSizeSelector == null) return;
            // The element passes itself as both item and container, so the selector reads
            // FieldSize directly from it.
            fieldSpace.Style = fieldSpace.FieldSizeSelector.SelectStyle(fieldSpace, fieldSpace);
        }

        public FieldSizeSelector FieldSizeSelector
        {
            get { return (FieldSizeSelector)GetValue(FieldSizeSelectorProperty); }
            set
            {
                SetValue(FieldSizeSelectorProperty, value);
            }
        }

        static FieldSpace()
        {
            // FieldSize defaults to Medium, so setting Medium explicitly raises no callback.
            // Overriding DefaultStyleKey makes WPF look up a theme style keyed on FieldSpace
            // instead of Separator.
            FieldSizeProperty = DependencyProperty.Register("FieldSize", typeof(FieldSize), typeof(FieldSpace), new PropertyMetadata(FieldSize.Medium, FieldSizeChangedCallback));
            FieldSizeSelectorProperty = DependencyProperty.Register("FieldSizeSelector", typeof(FieldSizeSelector), typeof(FieldSpace));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FieldSpace), new FrameworkPropertyMetadata(typeof(FieldSpace)));
        }

        /// <summary>
        /// Covers the case where FieldSize was set before FieldSizeSelector. In that case the
        /// callback saw no selector and returned, so the style is chosen here once both values are
        /// in place.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            if (FieldSizeSelector != null)
                Style = FieldSizeSelector.SelectStyle(this, this);
        }
    }
}
