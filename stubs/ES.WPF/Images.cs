// Replaces the ES.WPF library (not available): only the members TALDAREN.Controllers calls,
// written from its callers. WPF imaging: compiles everywhere, runs on Windows only (not under Mono).
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ImageFormat = System.Drawing.Imaging.ImageFormat;

namespace ES.WPF.Drawing
{
    public static class Images
    {
        /// <summary>Decodes image bytes; null when there are none or they are no image.</summary>
        public static BitmapSource LoadImage(this byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0)
                return null;
            try
            {
                var image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = new MemoryStream(bytes);
                image.EndInit();
                image.Freeze();
                return image;
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        /// <summary>Encodes the image as JPEG.</summary>
        public static byte[] SaveImage(this BitmapSource image)
        {
            if (image == null)
                return null;
            var encoder = new JpegBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(image));
            using (var stream = new MemoryStream())
            {
                encoder.Save(stream);
                return stream.ToArray();
            }
        }

        /// <summary>Rotates the image by the given degrees (multiples of 90).</summary>
        public static BitmapSource RotateBitmap(BitmapSource image, int degrees)
        {
            var result = new TransformedBitmap(image, new RotateTransform(degrees));
            result.Freeze();
            return result;
        }

        /// <summary>Converts a GDI+ image into a BitmapSource through the given format.</summary>
        public static BitmapSource ConvertImageToBitmapSource(System.Drawing.Image image, ImageFormat format)
        {
            using (var stream = new MemoryStream())
            {
                image.Save(stream, format);
                return LoadImage(stream.ToArray());
            }
        }

        /// <summary>Renders the element (laid out at its own size) to a bitmap, scaled.</summary>
        public static BitmapSource GetScreenshot(this FrameworkElement element, double scale)
        {
            var size = new Size(element.Width, element.Height);
            element.Measure(size);
            element.Arrange(new Rect(size));
            var bitmap = new RenderTargetBitmap((int)(size.Width * scale), (int)(size.Height * scale),
                96 * scale, 96 * scale, PixelFormats.Pbgra32);
            bitmap.Render(element);
            bitmap.Freeze();
            return bitmap;
        }
    }
}
