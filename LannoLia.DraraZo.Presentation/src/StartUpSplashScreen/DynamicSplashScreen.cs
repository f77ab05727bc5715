using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;

namespace LannoLia.DraraZo.Presentation.StartUpSplashScreen
{
    /// <summary>
    /// Borderless, fixed-size, top-most window kept out of the taskbar, centred on the primary
    /// screen once loaded.
    /// </summary>
    public class DynamicSplashScreen : Window
    {
        public DynamicSplashScreen()
        {
            base.ShowInTaskbar = false;
            base.WindowStartupLocation = WindowStartupLocation.Manual;
            base.ResizeMode = ResizeMode.NoResize;
            base.WindowStyle = WindowStyle.None;
            base.Topmost = true;

            base.Loaded += new RoutedEventHandler(this.OnLoaded);
        }
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Uses the Width and Height set on the window; with them unset they are NaN and the
            // position becomes NaN.
            this.Left = (SystemParameters.PrimaryScreenWidth - this.Width) / 2;
            this.Top = (SystemParameters.PrimaryScreenHeight - this.Height) / 2;
        }

        public void Capture(string filePath)
        {
            Capture(filePath, new PngBitmapEncoder());
        }

        /// <summary>
        /// Capture an image of this splash screen and save it to the file on the disk
        /// </summary>
        /// <param name="filePath">full path, including the file name</param>
        /// <param name="encoder">bitmap encoder to be used to save to the file</param>
        public void Capture(string filePath, BitmapEncoder encoder)
        {
            // Size is cut to whole pixels at 96 dpi, so on high-DPI screens the image is at
            // logical size. Width and Height must be set; NaN or zero make the bitmap constructor
            // throw.
            RenderTargetBitmap bmp = new RenderTargetBitmap((int)this.Width, (int)this.Height, 96, 96, PixelFormats.Pbgra32);

            bmp.Render(this); // render splash screen to the bitmap
            encoder.Frames.Add(BitmapFrame.Create(bmp)); // add bitmap as source for the encoder

            // create file stream and save image data to it
            using (Stream fs = File.Create(filePath))
            {
                // File.Create overwrites an existing file. Each call adds one more frame to the
                // encoder, so an encoder must not be reused.
                encoder.Save(fs);
            }
        }
    }
}
