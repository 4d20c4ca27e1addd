/*
 * Checks the image helpers against each other. Bytes made from an image keep its encoded format:
 * PNG for an in-memory bitmap and JPEG for a decoded JPEG. Those bytes decode back to the same
 * size and pixels. ChangeSize scales an image into a box and never enlarges it.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using BELVOVEX.Tools.Drawing;
using Xunit;

namespace TALDAREN.Tests.BELVOVEXTools
{
    public class DrawingTests
    {
        [Fact]
        public void ImagesConvertToBytesAndBackKeepingTheirFormat()
        {
            var bmp = new Bitmap(40, 20);
            bmp.SetPixel(3, 4, Color.Red);
            byte[] png = bmp.ImageToByteArray();
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, new[] { png[0], png[1], png[2], png[3] });

            var back = png.ByteArrayToImage();
            Assert.Equal(new Size(40, 20), back.Size);
            Assert.Equal(Color.Red.ToArgb(), ((Bitmap)back).GetPixel(3, 4).ToArgb());

            var ms = new MemoryStream();
            bmp.Save(ms, ImageFormat.Jpeg);
            byte[] jpeg = Images.ImageToByteArray(Images.ByteArrayToImage(ms.ToArray()));
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, new[] { jpeg[0], jpeg[1] });
        }

        [Fact]
        public void ChangeSizeFitsOrCoversTheBoxAndNeverEnlarges()
        {
            // For a 400 by 200 image in a 100 by 100 box, fitting scales by the smaller ratio 0.25
            // to give 100 by 50, and covering scales by the larger ratio 0.5 to give 200 by 100.
            // An 800 box would need a factor of 2, so the size stays as it is.
            var img = new Bitmap(400, 200);
            Assert.Equal(new Size(100, 50), img.ChangeSize(100, 100).Size);
            Assert.Equal(new Size(200, 100), img.ChangeSize(100, 100, Images.ImageResizeOptions.ShortestLength, Images.ImageQualityOptions.High).Size);
            Assert.Equal(new Size(400, 200), Images.ChangeSize(img, 800, 800).Size);
        }
    }
}
