/*
 * Image helpers used as extension methods: bytes to image and back, and scaling that keeps the
 * aspect ratio. ChangeSize never enlarges: an image already small enough is copied at its size.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace BELVOVEX.Tools.Drawing
{
    public static class Images
    {
        public enum ImageResizeOptions
        {
            /// <summary>The longest side fits the box: the whole image lies inside width x height.</summary>
            LongestLength,
            /// <summary>The shortest side fits the box: the image covers width x height.</summary>
            ShortestLength
        }

        public enum ImageQualityOptions
        {
            Normal,
            High
        }

        /// <summary>
        /// The stream stays open, as GDI+ reads from it for the life of the image.
        /// </summary>
        public static Image ByteArrayToImage(this byte[] bytes)
        {
            return Image.FromStream(new MemoryStream(bytes));
        }

        /// <summary>
        /// Keeps the image's own file format when it has an encoder (a loaded JPEG stays JPEG);
        /// images made in memory are written as PNG.
        /// </summary>
        public static byte[] ImageToByteArray(this Image image)
        {
            var format = ImageCodecInfo.GetImageEncoders().Any(c => c.FormatID == image.RawFormat.Guid) ? image.RawFormat : ImageFormat.Png;
            using (var ms = new MemoryStream())
            {
                image.Save(ms, format);
                return ms.ToArray();
            }
        }

        public static Image ChangeSize(this Image image, int width, int height)
        {
            return ChangeSize(image, width, height, ImageResizeOptions.LongestLength, ImageQualityOptions.Normal);
        }

        public static Image ChangeSize(this Image image, int width, int height, ImageResizeOptions resizeOptions, ImageQualityOptions qualityOptions)
        {
            double scaleX = (double)width / image.Width;
            double scaleY = (double)height / image.Height;
            double scale = resizeOptions == ImageResizeOptions.ShortestLength ? Math.Max(scaleX, scaleY) : Math.Min(scaleX, scaleY);
            scale = Math.Min(scale, 1.0);

            int newWidth = Math.Max(1, (int)Math.Round(image.Width * scale));
            int newHeight = Math.Max(1, (int)Math.Round(image.Height * scale));

            var result = new Bitmap(newWidth, newHeight);
            using (var g = Graphics.FromImage(result))
            {
                if (qualityOptions == ImageQualityOptions.High)
                {
                    g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    g.SmoothingMode = SmoothingMode.HighQuality;
                    g.PixelOffsetMode = PixelOffsetMode.HighQuality;
                    g.CompositingQuality = CompositingQuality.HighQuality;
                }
                g.DrawImage(image, 0, 0, newWidth, newHeight);
            }

            return result;
        }
    }
}
