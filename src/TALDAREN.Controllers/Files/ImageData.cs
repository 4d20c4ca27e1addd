/*
 * Adds image width, height and horizontal and vertical resolution to FileData as public integer
 * fields.
 */
using TALDAREN.DB;

namespace TALDAREN.Controllers.Files
{
    public class ImageData : FileData
    {
        public int Width;
        public int Height;
        public int HorizontalResolution;
        public int VerticalResolution;
    }
}
