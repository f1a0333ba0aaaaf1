/*
 * Extends the Xceed SplitButton with dependency properties for an image (source, stretch mode,
 * direction and size), a spacing thickness and a selection flag, plus brushes and a thickness for
 * the toggle part and the main button border. Each CLR property only wraps GetValue and SetValue
 * on its registered field, so styles, bindings and templates read and set the same values. The
 * constructor then assigns per-instance starting values. As local values, these outrank style
 * setters but give way to any later assignment or binding.
 */
using System.Windows;
using System.Windows.Media;
using Xceed.Wpf.Toolkit;
using System.Windows.Controls;
using System.Windows.Media.Effects;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.CustomControls
{
    public class SplitButtonEx : SplitButton
    {
        /// <summary>
        /// Image and its layout settings: Source defaults to null, Stretch to Uniform and
        /// StretchDirection to Both, all taken from the registrations below.
        /// </summary>
        public ImageSource Source
        {
            get { return (ImageSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public Stretch Stretch
        {
            get { return (Stretch)GetValue(StretchProperty); }
            set { SetValue(StretchProperty, value); }
        }

        public StretchDirection StretchDirection
        {
            get { return (StretchDirection)GetValue(StretchDirectionProperty); }
            set { SetValue(StretchDirectionProperty, value); }
        }

        /// <summary>
        /// True by default; the registration sets it, not the constructor.
        /// </summary>
        public bool ShowContent
        {
            get { return (bool)GetValue(ShowContentProperty); }
            set { SetValue(ShowContentProperty, value); }
        }

        /// <summary>
        /// Image size, set to 16 by 16 in the constructor.
        /// </summary>
        public double ImageWidth
        {
            get { return (double)GetValue(ImageWidthProperty); }
            set { SetValue(ImageWidthProperty, value); }
        }

        public double ImageHeight
        {
            get { return (double)GetValue(ImageHeightProperty); }
            set { SetValue(ImageHeightProperty, value); }
        }

        public Thickness SpaceSize
        {
            get { return (Thickness)GetValue(SpaceSizeProperty); }
            set { SetValue(SpaceSizeProperty, value); }
        }

        /// <summary>
        /// Plain flag: no change callback is registered, so setting it only affects what styles or
        /// bindings read from it.
        /// </summary>
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        /// <summary>
        /// Brushes and thickness for the toggle portion; the constructor makes both brushes White
        /// and gives the border a width of 1 on the left and right only.
        /// </summary>
        public Brush ToggleButtonBorderBrush
        {
            get { return (Brush)GetValue(ToggleButtonBorderBrushProperty); }
            set { SetValue(ToggleButtonBorderBrushProperty, value); }
        }

        public Brush ToggleButtonImageFillBrush
        {
            get { return (Brush)GetValue(ToggleButtonImageFillBrushProperty); }
            set { SetValue(ToggleButtonImageFillBrushProperty, value); }
        }

        public Thickness ToggleButtonBorderThickness
        {
            get { return (Thickness)GetValue(ToggleButtonBorderThicknessProperty); }
            set { SetValue(ToggleButtonBorderThicknessProperty, value); }
        }

        /// <summary>
        /// As with the other wrappers, bindings and XAML set the value through SetValue directly,
        /// so logic added to this setter would not run for them.
        /// </summary>
        public Brush ButtonBorderBrush
        {
            get { return (Brush)GetValue(ButtonBorderBrushProperty); }
            set
            {
                SetValue(ButtonBorderBrushProperty, value);
            }
        }

        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register(
            "Source", typeof(ImageSource), typeof(SplitButtonEx), new PropertyMetadata(null));

        public static readonly DependencyProperty StretchProperty = DependencyProperty.Register(
            "Stretch", typeof(Stretch), typeof(SplitButtonEx), new PropertyMetadata(Stretch.Uniform));

        public static readonly DependencyProperty StretchDirectionProperty = DependencyProperty.Register(
            "StretchDirection", typeof(StretchDirection), typeof(SplitButtonEx),
            new PropertyMetadata(StretchDirection.Both));

        public static readonly DependencyProperty ShowContentProperty = DependencyProperty.Register(
            "ShowContent", typeof(bool), typeof(SplitButtonEx), new PropertyMetadata(true));

        public static readonly DependencyProperty ImageWidthProperty = DependencyProperty.Register("ImageWidth",
            typeof(double), typeof(SplitButtonEx), new PropertyMetadata(null));

        public static readonly DependencyProperty ImageHeightProperty = DependencyProperty.Register("ImageHeight",
            typeof(double), typeof(SplitButtonEx), new PropertyMetadata(null));

        public static readonly DependencyProperty SpaceSizeProperty = DependencyProperty.Register("SpaceSize",
            typeof(Thickness), typeof(SplitButtonEx), new PropertyMetadata(null));

        /// <summary>
        /// PropertyMetadata() without a default leaves the value at its type's default: false here,
        /// null for the brushes below and a zero Thickness.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected",
            typeof(bool), typeof(SplitButtonEx), new PropertyMetadata());

        public static readonly DependencyProperty ToggleButtonBorderBrushProperty = DependencyProperty.Register(
            "ToggleButtonBorderBrush", typeof(Brush), typeof(SplitButtonEx), new PropertyMetadata());

        public static readonly DependencyProperty ToggleButtonImageFillBrushProperty = DependencyProperty.Register(
            "ToggleButtonImageFillBrush", typeof(Brush), typeof(SplitButtonEx), new PropertyMetadata());

        public static readonly DependencyProperty ToggleButtonBorderThicknessProperty =
            DependencyProperty.Register(
                "ToggleButtonBorderThickness", typeof(Thickness), typeof(SplitButtonEx), new PropertyMetadata());

        public static readonly DependencyProperty ButtonBorderBrushProperty =
            DependencyProperty.Register(
                "ButtonBorderBrush", typeof(Brush), typeof(SplitButtonEx), new PropertyMetadata());

        /// <summary>
        /// Starting values: a margin of 3 on every side, a 16 by 16 image, White toggle border and
        /// image-fill brushes, a toggle border only on the left and right edges (Thickness 1,0,1,0
        /// is left, top, right, bottom) and a Transparent main border.
        /// </summary>
        public SplitButtonEx()
        {
            SpaceSize = new Thickness(3);
            ImageHeight = 16;
            ImageWidth = 16;
            ToggleButtonBorderBrush = Brushes.White;
            ToggleButtonImageFillBrush = Brushes.White;
            ToggleButtonBorderThickness = new Thickness(1, 0, 1, 0);
            ButtonBorderBrush = Brushes.Transparent;
        }
    }
}
