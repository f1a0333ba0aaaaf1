/*
 * A window that shows the BitmapImage passed to its constructor, rotates the displayed picture in
 * 90 degree steps and prints it through the main window's PrinterControl. Rotation never changes
 * the Image property: each click builds a new TransformedBitmap from Image using the running angle
 * in Rotate_angle, and puts it on the img element. Cancel and the Escape command close the window
 * with false as output. Each handler shows errors through MessageBoxEx and wraps anything that is
 * not already a ThrownException.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Common;
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.MessageBox;
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Properties;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Windows
{
    /// <summary>
    /// Class <c>WinImageViewer</c> è la view per visualizzare una immagine.
    /// </summary>
    public partial class WinImageViewer : WinImageViewerBase
    {
        /// <summary>
        /// The running rotation in degrees, applied in full to the unrotated Image on every click.
        /// It is not wrapped, so three left clicks give -270, which shows the same as +90.
        /// </summary>
        private int Rotate_angle;

        public static readonly DependencyProperty ImageProperty = DependencyProperty.Register("Image", typeof(BitmapImage), typeof(WinImageViewer));

        public BitmapImage Image
        {
            get { return (BitmapImage)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }

        /// <summary>
        /// Defaults to a resource string and is also attached to the printed image as its Tag.
        /// </summary>
        public static readonly DependencyProperty TitoloProperty = DependencyProperty.Register("Titolo", typeof(string), typeof(WinImageViewer), new PropertyMetadata(Properties.Resources.TITLE_VISUALIZZA_IMMAGINE));
        public string Titolo
        {
            get { return (string)GetValue(TitoloProperty); }
            set { SetValue(TitoloProperty, value); }
        }

        public WinImageViewer(BitmapImage InputParameter)
            : base(InputParameter)
        {
            InitializeComponent();
            Loaded += WinImageViewer_Loaded;
            // Escape goes to the same handler as the cancel action.
            OnEscCommand += Annulla_Click;
            Image = InputParameter;
        }

        #region -METODI-

        private void WinImageViewer_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void Annulla_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Sets the output to false before closing, so a caller reading it sees the cancel
                // case.
                OutputParameter = false;
                Close(true);
            }
            catch (ThrownException ex)
            {
                MessageBoxEx.ShowError(ex);
            }
            catch (Exception ex)
            {
                MessageBoxEx.ShowError(new ThrownException(ex.Message, ex));
            }
        }

        private void BtnPrint_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Searches the main window's visual tree, not this window's, for the
                // PrinterControl.
                PrinterControl m_printerControl = VisualTreeHelperEx.FindChild<PrinterControl>(Application.Current.MainWindow);
                // Prints the Image property converted to a GDI+ bitmap, not the rotated picture
                // shown on screen.
                System.Drawing.Image img = BitmapImage2Bitmap(Image);
                img.Tag = Titolo;
                m_printerControl.Print(PrintWindows.WinImageViewer, img);
            }
            catch (ThrownException ex)
            {
                MessageBoxEx.ShowError(ex);
            }
            catch (Exception ex)
            {
                MessageBoxEx.ShowError(new ThrownException(ex.Message, ex));
            }
        }

        /// <summary>
        /// Converts the WPF image to a GDI+ bitmap by encoding it as BMP into memory and decoding
        /// it again.
        /// </summary>
        private System.Drawing.Bitmap BitmapImage2Bitmap(BitmapImage bitmapImage)
        {
            using (MemoryStream outStream = new MemoryStream())
            {
                BitmapEncoder enc = new BmpBitmapEncoder();
                enc.Frames.Add(BitmapFrame.Create(bitmapImage));
                enc.Save(outStream);
                System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(outStream);

                // A GDI+ Bitmap built from a stream needs that stream to stay open. The copy
                // returned here does not depend on the stream, which is disposed when the using
                // block ends.
                return new System.Drawing.Bitmap(bitmap);
            }
        }

        private void BtnRotateImageLeft_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                TransformedBitmap newBitmap = new TransformedBitmap();
                newBitmap.BeginInit();
                newBitmap.Source = Image;

                // Updates the stored angle and uses the new value, so 0 becomes -90 on the first
                // click and -180 on the second.
                RotateTransform transform = new RotateTransform(Rotate_angle = Rotate_angle - 90);
                newBitmap.Transform = transform;
                newBitmap.EndInit();
                img.Source = newBitmap;
            }
            catch (ThrownException ex)
            {
                MessageBoxEx.ShowError(ex);
            }
            catch (Exception ex)
            {
                MessageBoxEx.ShowError(new ThrownException(ex.Message, ex));
            }
        }

        private void BtnRotateImageRight_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                TransformedBitmap newBitmap = new TransformedBitmap();
                newBitmap.BeginInit();
                newBitmap.Source = Image;

                // Mirrors the left rotation: from -90 a click gives 0, which shows the image
                // upright again.
                RotateTransform transform = new RotateTransform(Rotate_angle = Rotate_angle + 90);
                newBitmap.Transform = transform;
                newBitmap.EndInit();
                img.Source = newBitmap;
            }
            catch (ThrownException ex)
            {
                MessageBoxEx.ShowError(ex);
            }
            catch (Exception ex)
            {
                MessageBoxEx.ShowError(new ThrownException(ex.Message, ex));
            }

        }

        #endregion
    }
}
