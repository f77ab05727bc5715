using System.Windows.Data;

namespace LannoLia.DraraZo.Presentation.Converters
{
    #region ImageConverter class

    /// <summary>
    /// Defines a converter that converts the Bitmap value to a BitmapImage value.
    /// </summary>
    public sealed class ImageConverter : IValueConverter
    {
        #region Public Methods

        #region IValueConverter implemetation

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Anything other than a System.Drawing.Bitmap, including null, yields null, so the
            // target shows no image.
            if (value is System.Drawing.Bitmap) return this.ConvertBitmapToBitmapImage((System.Drawing.Bitmap)value);
            else return null;
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way converter; the image is never converted back.
            return null;
        }

        #endregion

        #endregion

        #region Private Methods

        /// <summary>
        /// Converts a Bitmap object to a BitmapImage object.
        /// </summary>
        /// <param name="bitmap">The Bitmap object.</param>
        /// <returns>The BitmapImage object.</returns>
        private System.Windows.Media.Imaging.BitmapImage ConvertBitmapToBitmapImage(System.Drawing.Bitmap bitmap)
        {
            System.IO.MemoryStream stream = new System.IO.MemoryStream();
            // BitmapImage cannot take a System.Drawing.Bitmap directly, so the bitmap is first
            // encoded to PNG bytes, a format that keeps transparency.
            bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);

            System.Windows.Media.Imaging.BitmapImage image = new System.Windows.Media.Imaging.BitmapImage();
            image.BeginInit();
            // A second stream over a copy of the bytes starts at position zero; the first stream
            // is left at its end after Save, so decoding from it would read nothing.
            image.StreamSource = new System.IO.MemoryStream(stream.ToArray());
            image.EndInit();

            return image;
        }

        #endregion
    }

    #endregion
}
