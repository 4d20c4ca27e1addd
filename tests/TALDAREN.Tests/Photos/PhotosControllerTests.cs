/*
 * Tests the photo controller against the shared Core database. The first test writes a JPEG with a
 * hand-built Exif segment and checks that AddPhoto reads the camera, exposure, time and GPS values
 * from it, and that the photo lands in the daily report of the day it was taken. The second builds
 * photos by hand and covers responsible companies, occasions, saving the stored files to disk and
 * deleting. ExifJpeg assembles the TIFF structure from tuples made by Ascii, Long and Rational,
 * and Block lays each of its IFDs out.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using TALDAREN.Controllers.DailyReports;
using TALDAREN.Controllers.Files;
using TALDAREN.Controllers.Photos;
using TALDAREN.Model;
using TALDAREN.Tests.DailyReports;
using TALDAREN.Tests.TALDARENControllers;
using Xunit;

namespace TALDAREN.Tests.Photos
{
    /// <summary>
    /// Tests in the Core collection share one CoreDatabase fixture, so each test makes its own Site
    /// and picks its photos out by file name.
    /// </summary>
    [Collection("Core")]
    public class PhotosControllerTests
    {
        private readonly CoreDatabase db;

        public PhotosControllerTests(CoreDatabase db) => this.db = db;

        [Fact]
        public void PhotoFromJpegTakesItsExifDataAndJoinsTheDailyReportOfItsDay()
        {
            var site = new Site(db, "Quay");
            var day = new DateTime(2023, 6, 15);
            int reportID;
            using (var reports = new DailyReportsController(db.Manager, site.ProjectID, Site.UserName))
            {
                var report = reports.AddDailyReport(day);
                Assert.True(reports.SaveChanges());
                reportID = report.ID;
            }
            var jpeg = Path.Combine(db.Folder, "quay.jpg");
            File.WriteAllBytes(jpeg, ExifJpeg());

            using (var c = new PhotosController(db.Manager, site.ProjectID, Site.UserName))
            {
                var errors = Site.Errors(c);
                // A file that does not exist gives null, and the controller reports exactly one
                // error whose text names the path.
                Assert.Null(c.AddPhoto(jpeg + ".missing", null, null, null, null, null, null, null, null, false, true));
                Assert.Contains("quay.jpg.missing", Assert.Single(errors));
                errors.Clear();

                Photo photo = null;
                var error = Record.Exception(() => photo = c.AddPhoto(jpeg, "Quay wall", "wall", null, "North", c.GetEmployee(site.EmployeeID), null, "Week 24", "Inspection", false, true));
                if (error != null)
                {
                    // The upload of the image (UploadImageFile) goes through WPF, which Mono does not have: the photo
                    // stays as AddPhoto built it up to there.
                    Assert.Contains("PresentationCore", Assert.IsType<FileNotFoundException>(error).Message);
                    // The assignment inside the lambda never ran, so the local photo is still
                    // null; it is read back from the controller after saving.
                    Assert.True(c.SaveChanges());
                    photo = c.GetPhotos().Single();
                }
                else
                {
                    Assert.True(c.SaveChanges());
                    Assert.NotNull(photo.GUID);
                }

                // The expected time is the Exif date string "2023:06:15 10:30:00", not the file's
                // own timestamp.
                Assert.Equal(new DateTime(2023, 6, 15, 10, 30, 0), photo.PhotoTaken);
                Assert.Equal(new[] { "TestCam", "TC-1", "Sam Site", "Quay at low tide", "quay.jpg", "Inspection" },
                    new[] { photo.Make, photo.Model, photo.Artist, photo.ImageDescription, photo.FileName, photo.Occasion });
                Assert.Equal(200, photo.ISO);
                // 1/250 gives 0.004 and 28/10 gives 2.8; both are rationals.
                Assert.Equal(0.004, photo.ExposureTime.Value, 6);
                Assert.Equal(2.8, photo.FNumber.Value, 6);
                Assert.Equal(35, photo.FocalLength.Value, 6);
                // Degrees, minutes and seconds are combined: 52 + 31/60 + 12/3600 = 52.52, and 13
                // + 24/60 + 36/3600 = 13.41.
                Assert.Equal(52.52, photo.GPSLatitude.Value, 6);
                Assert.Equal(13.41, photo.GPSLongitude.Value, 6);
                Assert.Null(photo.Compression);
                Assert.Equal("Sam Site", photo.PhotoTakenBy.Name);
                Assert.Empty(errors);

                // a photo taken south of the equator and west of Greenwich
                var south = Path.Combine(db.Folder, "south.jpg");
                File.WriteAllBytes(south, ExifJpeg("S", "W"));
                error = Record.Exception(() => c.AddPhoto(south, null, null, null, null, null, null, null, null, false, false));
                Assert.True(error == null || error.Message.Contains("PresentationCore"), error?.Message);
                Assert.True(c.SaveChanges());
                // The quay photo from above is also present, so the southern one is picked out by
                // its file name.
                var southern = c.GetPhotos().Single(x => x.FileName == "south.jpg");
                // With the S and W references the same magnitudes come back negative.
                Assert.Equal(-52.52, southern.GPSLatitude.Value, 6);
                Assert.Equal(-13.41, southern.GPSLongitude.Value, 6);
                Assert.Empty(errors);
            }
            using (var reports = new DailyReportsController(db.Manager, site.ProjectID, Site.UserName))
            {
                // The photo of 15 June joined the report of that day (before, the file's date replaced the Exif date).
                Assert.Single(reports.GetDailyReports());
                Assert.Equal("quay.jpg", reports.GetPhotos(reports.GetDailyReport(reportID)).Single().FileName);
            }
        }

        [Fact]
        public void ResponsiblesOccasionsAndSavingThePhotoFiles()
        {
            var site = new Site(db, "Pier");
            // The bytes are not an image; this test fills in the photo fields itself instead of
            // reading Exif data.
            var bytes = Encoding.ASCII.GetBytes("not really a jpeg");
            // A fresh subfolder keeps the files saved here apart from those of other runs.
            var folder = Directory.CreateDirectory(Path.Combine(db.Folder, "saved-" + Guid.NewGuid().ToString("N"))).FullName;
            using (var c = new PhotosController(db.Manager, site.ProjectID, Site.UserName))
            {
                var errors = Site.Errors(c);
                Assert.True(c.CanEdit() && c.CanDownload() && c.CanPrint() && !c.CanEditAsClient());
                var company = c.GetCompany(site.CompanyID);
                var photo = c.AddPhoto();
                photo.FileName = "pier.jpg";
                photo.Occasion = "Acceptance";
                photo.GUID = FileManagerFactory.Instance.FileManager.Upload(bytes);
                photo.CRC = CRC.GetChecksum(bytes);
                // A second photo with no file shares the occasion, so GetOccasions has to collapse
                // the duplicate to one entry.
                c.AddPhoto().Occasion = "Acceptance";
                c.AddPhotoResponsible(photo, company);
                Assert.True(c.SaveChanges());

                Assert.Equal(new[] { "Acceptance" }, c.GetOccasions());
                Assert.Equal(company.ID, c.GetPhotoResponsibles(photo).Single().CompanyID);
                c.RemovePhotoResponsible(photo, company);
                Assert.True(c.SaveChanges());
                Assert.Empty(c.GetPhotoResponsibles(photo));

                c.SavePhoto(photo, Path.Combine(folder, "one.jpg"));
                Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(folder, "one.jpg")));
                // The filter keeps only photos that have a stored file; SavePhotos names each
                // saved file after the photo's FileName.
                c.SavePhotos(c.GetPhotos().Where(x => x.GUID != null).ToList(), folder);
                Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(folder, "pier.jpg")));

                c.DeletePhoto(photo);
                Assert.True(c.SaveChanges());
                // Only the photo without a file is left.
                Assert.Single(c.GetPhotos());
                // Deleting the photo also removes its uploaded file, whose name contains the GUID.
                Assert.DoesNotContain(FileManagerFactory.Instance.FileManager.GetFileList(), x => x.Contains(photo.GUID.ToString()));
                Assert.Empty(errors);
            }
        }

        /// <summary>
        /// A small JPEG with an Exif segment: camera, artist, description, the time taken, exposure and the GPS position
        /// 52° 31' 12" N, 13° 24' 36" E (or the hemispheres given). An IFD entry is (tag, type, count, value); longer values
        /// follow their IFD.
        /// </summary>
        private static byte[] ExifJpeg(string latitudeRef = "N", string longitudeRef = "E")
        {
            var ifd0 = new[] { Ascii(0x010E, "Quay at low tide"), Ascii(0x010F, "TestCam"), Ascii(0x0110, "TC-1"), Ascii(0x013B, "Sam Site"), Long(0x8769, 0), Long(0x8825, 0) };
            var exif = new[] { Rational(0x829A, 1, 250), Rational(0x829D, 28, 10), ((ushort)0x8827, (ushort)3, 1, BitConverter.GetBytes((ushort)200)),
                Ascii(0x9003, "2023:06:15 10:30:00"), Rational(0x920A, 35, 1) };
            var gps = new[] { Ascii(0x0001, latitudeRef), Rational(0x0002, 52, 1, 31, 1, 12, 1), Ascii(0x0003, longitudeRef), Rational(0x0004, 13, 1, 24, 1, 36, 1) };
            // Each Block is 2 + 12 per entry + 4 bytes, plus its long values padded to even
            // length. For IFD0 that is 78 + 42 = 120 bytes (the values are 18, 8, 6 and 10 bytes),
            // so the Exif IFD starts at 8 + 120 = 128.
            int exifOffset = 8 + Block(ifd0, 8).Length, gpsOffset = exifOffset + Block(exif, exifOffset).Length;
            // The zero pointers were only there for measuring; a Long value is 4 bytes and sits
            // inline, so the real offsets leave every size computed above unchanged.
            ifd0[4] = Long(0x8769, exifOffset);
            ifd0[5] = Long(0x8825, gpsOffset);
            // The header is "II" for little-endian, then 42, then offset 8 for the first IFD.
            // Every offset counts from the start of this header.
            var tiff = new byte[] { 0x49, 0x49, 42, 0, 8, 0, 0, 0 }.Concat(Block(ifd0, 8)).Concat(Block(exif, exifOffset)).Concat(Block(gps, gpsOffset)).ToArray();

            var image = new MemoryStream();
            using (var bitmap = new Bitmap(16, 16))
                bitmap.Save(image, ImageFormat.Jpeg);
            // The segment length is big-endian and counts itself (2 bytes) plus the 6 bytes of
            // "Exif\0\0", which is why 8 is added to the TIFF length.
            var app1 = new byte[] { 0xFF, 0xE1, (byte)((tiff.Length + 8) >> 8), (byte)(tiff.Length + 8) }.Concat(Encoding.ASCII.GetBytes("Exif\0\0")).Concat(tiff);
            // The first two bytes of the encoded bitmap are the start-of-image marker; the APP1
            // segment goes right after them.
            return image.ToArray().Take(2).Concat(app1).Concat(image.ToArray().Skip(2)).ToArray();
        }

        /// <summary>
        /// The count includes the terminating NUL, so "TC-1" has a count of 5.
        /// </summary>
        private static (ushort, ushort, int, byte[]) Ascii(ushort tag, string text) => (tag, 2, text.Length + 1, Encoding.ASCII.GetBytes(text + "\0"));

        private static (ushort, ushort, int, byte[]) Long(ushort tag, int value) => (tag, 4, 1, BitConverter.GetBytes(value));

        /// <summary>
        /// The count is the number of numerator/denominator pairs, so the six GPS parts give 3
        /// rationals, which is 24 bytes.
        /// </summary>
        private static (ushort, ushort, int, byte[]) Rational(ushort tag, params int[] parts) => (tag, 5, parts.Length / 2, parts.SelectMany(BitConverter.GetBytes).ToArray());

        private static byte[] Block((ushort Tag, ushort Type, int Count, byte[] Value)[] entries, int offset)
        {
            var ifd = new List<byte>(BitConverter.GetBytes((ushort)entries.Length));
            var data = new List<byte>();
            foreach (var entry in entries)
            {
                ifd.AddRange(BitConverter.GetBytes(entry.Tag).Concat(BitConverter.GetBytes(entry.Type)).Concat(BitConverter.GetBytes(entry.Count)));
                // A value of up to 4 bytes sits in the entry, padded with zeros. A longer one gets
                // a pointer past the entries and the 4-byte next-IFD field (offset + 6 + 12n),
                // plus the data already placed. For IFD0 at 8 the first pointer is 8 + 6 + 72 =
                // 86.
                ifd.AddRange(entry.Value.Length <= 4 ? entry.Value.Concat(new byte[4 - entry.Value.Length]) : BitConverter.GetBytes(offset + 6 + entries.Length * 12 + data.Count));
                if (entry.Value.Length > 4)
                    data.AddRange(entry.Value.Length % 2 == 0 ? entry.Value : entry.Value.Concat(new byte[1]));
            }
            // A next-IFD pointer of zero ends the chain after this directory.
            return ifd.Concat(BitConverter.GetBytes(0)).Concat(data).ToArray();
        }
    }
}
