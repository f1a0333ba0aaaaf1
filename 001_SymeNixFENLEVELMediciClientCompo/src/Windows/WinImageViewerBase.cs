/*
 * Image viewer window base that closes BaseStandardWindow over BitmapImage and bool; both
 * constructors pass straight to the base, one with an image.
 */
using System.Windows.Media.Imaging;
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.BaseClasses;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Windows
{
   public class WinImageViewerBase : BaseStandardWindow<BitmapImage, bool>
    {
       public WinImageViewerBase()
           :base()
       { }

       public WinImageViewerBase(BitmapImage InputParameter)
           : base(InputParameter)
       { }
    }
}
