/*
 * Replaces ExifLib (not served): ExifReader(fileName) and GetTagValue<T>(ExifTags, out T) for the tags
 * TALDAREN.Controllers' PhotosController reads, handing on to MetadataExtractor. Dates come as DateTime, texts as
 * string (a numeric tag as its number), rationals as double, the GPS latitude and longitude as double[] of degrees,
 * minutes and seconds (their hemisphere in GPSLatitudeRef "N"/"S" and GPSLongitudeRef "E"/"W"), other numbers converted to T.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MetadataExtractor;
using MetadataExtractor.Formats.Exif;
using Directory = MetadataExtractor.Directory;

namespace ExifLib
{
    public enum ExifTags
    {
        ImageDescription,
        Make,
        Model,
        Compression,
        Artist,
        DateTimeOriginal,
        ISOSpeedRatings,
        ExposureTime,
        FNumber,
        FocalLength,
        GPSLatitude,
        GPSLongitude,
        GPSLatitudeRef,
        GPSLongitudeRef,
    }

    public sealed class ExifReader : IDisposable
    {
        // Where each tag is kept: the IFD0/Exif directories, or the GPS directory.
        private static readonly Dictionary<ExifTags, Tuple<bool, int>> tags = new Dictionary<ExifTags, Tuple<bool, int>>
        {
            [ExifTags.ImageDescription] = Tuple.Create(false, ExifDirectoryBase.TagImageDescription),
            [ExifTags.Make] = Tuple.Create(false, ExifDirectoryBase.TagMake),
            [ExifTags.Model] = Tuple.Create(false, ExifDirectoryBase.TagModel),
            [ExifTags.Compression] = Tuple.Create(false, ExifDirectoryBase.TagCompression),
            [ExifTags.Artist] = Tuple.Create(false, ExifDirectoryBase.TagArtist),
            [ExifTags.DateTimeOriginal] = Tuple.Create(false, ExifDirectoryBase.TagDateTimeOriginal),
            [ExifTags.ISOSpeedRatings] = Tuple.Create(false, ExifDirectoryBase.TagIsoEquivalent),
            [ExifTags.ExposureTime] = Tuple.Create(false, ExifDirectoryBase.TagExposureTime),
            [ExifTags.FNumber] = Tuple.Create(false, ExifDirectoryBase.TagFNumber),
            [ExifTags.FocalLength] = Tuple.Create(false, ExifDirectoryBase.TagFocalLength),
            [ExifTags.GPSLatitude] = Tuple.Create(true, GpsDirectory.TagLatitude),
            [ExifTags.GPSLongitude] = Tuple.Create(true, GpsDirectory.TagLongitude),
            [ExifTags.GPSLatitudeRef] = Tuple.Create(true, GpsDirectory.TagLatitudeRef),
            [ExifTags.GPSLongitudeRef] = Tuple.Create(true, GpsDirectory.TagLongitudeRef),
        };

        private readonly IReadOnlyList<Directory> directories;

        /// <summary>Reads the metadata of the image file; throws when the file is no image MetadataExtractor reads.</summary>
        public ExifReader(string fileName)
        {
            directories = ImageMetadataReader.ReadMetadata(fileName);
        }

        /// <summary>Gets the value of the tag as T; false when the image does not hold the tag or it is no T.</summary>
        public bool GetTagValue<T>(ExifTags tag, out T result)
        {
            result = default(T);
            var place = tags[tag];
            var directory = directories
                .Where(x => place.Item1 ? x is GpsDirectory : x is ExifIfd0Directory || x is ExifSubIfdDirectory)
                .FirstOrDefault(x => x.ContainsTag(place.Item2));
            if (directory == null)
                return false;

            object value;
            if (typeof(T) == typeof(DateTime))
            {
                if (!directory.TryGetDateTime(place.Item2, out var date))
                    return false;
                value = date;
            }
            else if (typeof(T) == typeof(string))
                value = directory.GetString(place.Item2);
            else if (typeof(T) == typeof(double[]))
            {
                var rationals = directory.GetRationalArray(place.Item2);
                if (rationals == null)
                    return false;
                value = rationals.Select(x => x.ToDouble()).ToArray();
            }
            else
            {
                var raw = directory.GetObject(place.Item2);
                if (raw is Array array)
                    raw = array.Length > 0 ? array.GetValue(0) : null;
                if (raw is Rational rational)
                    raw = rational.ToDouble();
                if (!(raw is IConvertible))
                    return false;
                try
                {
                    value = Convert.ChangeType(raw, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
                }
                catch (Exception ex) when (ex is InvalidCastException || ex is FormatException || ex is OverflowException)
                {
                    return false;
                }
            }
            if (value == null)
                return false;
            result = (T)value;
            return true;
        }

        public void Dispose()
        {
        }
    }
}
