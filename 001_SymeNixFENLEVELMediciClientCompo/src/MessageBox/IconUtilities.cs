using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.MessageBox
{
    /// <summary>
    /// Conversione delle icone di sistema in immagini WPF.
    /// </summary>
    public static class IconUtilities
    {
        public static ImageSource ToImageSource(Icon icon)
        {
            ImageSource image = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            image.Freeze();
            return image;
        }
    }
}
