/*
 * Name and value pair with setters private to the class, which PhotoModel.EXIFData fills with
 * labelled photo metadata for display.
 */
namespace TALDAREN.Controllers.Photos
{
    public class ExifItem
    {
        public ExifItem(string name, string value)
        {
            this.Name = name;
            this.Value = value;
        }

        public string Name { get; private set; }
        public string Value { get; private set; }
    }
}
