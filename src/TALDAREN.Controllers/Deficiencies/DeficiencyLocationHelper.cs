/*
 * Produces encoded bytes of a location picture for export. When a point is given, the picture is
 * first drawn on a WPF canvas with a red cross over it, and that canvas is captured as the new
 * image.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using ES.WPF.Drawing;

namespace TALDAREN.Controllers.Deficiencies
{
    public static class DeficiencyLocationHelper
    {
        /// <summary>
        /// Get image with markup for export
        /// </summary>
        internal static byte[] GetLocationImage(BitmapSource image, double? x, double? y)
        {
            // A missing image gives no bytes at all, even if coordinates are given.
            if (image == null)
                return null;

            var result = image;
            // The cross is drawn only when both coordinates are present; with one or none, the
            // original image is encoded unchanged.
            if (x.HasValue && y.HasValue)
            {
                // The canvas takes the image's Width and Height, which WPF gives in
                // device-independent units, so x and y are read in those units.
                var canvas = new Canvas
                {
                    Width = image.Width,
                    Height = image.Height
                };

                var item = new Image
                {
                    Source = image,
                    Width = image.Width,
                    Height = image.Height
                };
                canvas.Children.Add(item);

                // Two 20-unit lines centred on the point form the cross: for x 100 and y 50, one
                // runs from 90 to 110 at height 50 and the other from 40 to 60 at x 100.
                var line1 = new Line
                {
                    X1 = x.Value - 10,
                    Y1 = y.Value,
                    X2 = x.Value + 10,
                    Y2 = y.Value,
                    Stroke = Brushes.Red,
                    StrokeThickness = 2
                };
                var line2 = new Line
                {
                    X1 = x.Value,
                    Y1 = y.Value - 10,
                    X2 = x.Value,
                    Y2 = y.Value + 10,
                    Stroke = Brushes.Red,
                    StrokeThickness = 2
                };
                canvas.Children.Add(line1);
                canvas.Children.Add(line2);

                result = canvas.GetScreenshot(1);
            }

            return result.SaveImage();
        }
    }
}
