/*
 * Covers the system helpers: culture lookup by English or native name, the installed cultures of
 * an assembly and their ordering, file name cleaning and size formatting, disk operations in a
 * fresh temp folder, and the holiday calendar. Formatting that depends on culture runs under the
 * invariant culture, and the previous culture is restored afterwards.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using BELVOVEX.Tools.SystemTools;
using Xunit;

namespace TALDAREN.Tests.BELVOVEXTools
{
    public class SystemToolsTests
    {
        [Fact]
        public void CulturesAreFoundByNameAndInstalledOnesListed()
        {
            Assert.Equal("de-DE", Cultures.GetCultureInfoFromEnglishName("German (Germany)").Name);
            Assert.Equal("fr-FR", Cultures.GetCultureInfoFromNativeName(new CultureInfo("fr-FR").NativeName).Name);
            // An unknown name yields null rather than an exception.
            Assert.Null(Cultures.GetCultureInfoFromEnglishName("Klingon (Qo'noS)"));

            // The assembly holds neutral resources for DateTextBox and no satellite assemblies.
            var installed = Cultures.GetInstalledCultures(typeof(BELVOVEX.Tools.Windows.Forms.DateTextBox));
            Assert.Equal(new[] { CultureInfo.InvariantCulture }, installed);

            var sorted = new[] { new CultureInfo("de-DE"), new CultureInfo("fr-FR") }.OrderBy(c => c, new CultureInfoComparer());
            // French sorts first, so the comparer does not order by culture name, where de-DE
            // would come first.
            Assert.Equal("fr-FR", sorted.First().Name);
        }

        [Fact]
        public void FileNameAndSizeHelpers()
        {
            // Both the slash and the NUL character are replaced by an underscore.
            Assert.Equal("a_b_.txt", "a/b\0.txt".GetValidFileName());
            var old = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                // Exactly 1024 bytes stays in bytes while 1536 becomes 1.50 KB, so the next unit
                // starts only above 1024.
                Assert.Equal("1,024.00 B", 1024L.FileSize());
                Assert.Equal("1.50 KB", 1536L.FileSize());
                // Negative sizes are scaled by their magnitude and keep their sign: one byte more
                // than two gigabytes still rounds to 2.00 GB.
                Assert.Equal("-2.00 GB", (-2 * IO.Gigabyte - 1).FileSize());
                Assert.Equal("3.00 TB", (3 * IO.Terabyte).FileSize());
            }
            finally { Thread.CurrentThread.CurrentCulture = old; }
        }

        [Fact]
        public void SafeDeleteMoveAndStreamToFileWorkOnDisk()
        {
            // A unique folder keeps this run apart from leftovers and other runs. The finally
            // block removes it with all its contents.
            string dir = Path.Combine(Path.GetTempPath(), "tools-io-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "sub"));
            try
            {
                string file = Path.Combine(dir, "sub", "a.txt");
                using (var ms = new MemoryStream(new byte[] { 1, 2, 3 }))
                    IO.StreamToFile(ms, file);
                Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(file));

                // The true argument applies the attribute down into the files of the sub folder.
                new DirectoryInfo(dir).AddAttributes(FileAttributes.ReadOnly, true);
                Assert.True(new FileInfo(file).IsReadOnly);
                new DirectoryInfo(dir).RemoveAttributes(FileAttributes.ReadOnly, true);
                Assert.False(new FileInfo(file).IsReadOnly);

                string moved = Path.Combine(dir, "new", "b.txt");
                // The target folder does not exist yet; SafeMove creates it and reports success.
                Assert.True(IO.SafeMove(file, moved));
                // Moving to a bare relative name is expected to fail. This also keeps the file
                // inside the temp folder for the steps below.
                Assert.False(IO.SafeMove(moved, "b.txt"));
                Assert.False(IO.SafeMove(Path.Combine(dir, "missing"), Path.Combine(dir, "c.txt")));

                // The read-only flag checks that SafeDelete also removes write-protected files.
                File.SetAttributes(moved, FileAttributes.ReadOnly);
                Assert.True(IO.SafeDelete(moved));
                Assert.False(File.Exists(moved));
                Assert.False(IO.SafeDelete(moved));
                // An already deleted file and a blank path give false rather than throwing.
                Assert.False(IO.SafeDelete(" "));
            }
            finally { Directory.Delete(dir, true); }
        }

        [Fact]
        public void HolidaysIncludeFixedAndEasterDates()
        {
            // Fixed holidays match whatever the time of day.
            Assert.True(Dates.IsHoliday(new DateTime(2024, 10, 3)));
            Assert.True(Dates.IsHoliday(new DateTime(2024, 12, 26, 8, 0, 0)));
            Assert.True(Dates.IsHoliday(new DateTime(2024, 3, 29)));   // Good Friday
            Assert.True(Dates.IsHoliday(new DateTime(2025, 4, 21)));   // Easter Monday
            // Movable holidays follow Easter Sunday. Good Friday is two days before it, Easter
            // Monday one day after, Ascension 39 days after and Whit Monday 50 days after.
            Assert.True(Dates.IsHoliday(new DateTime(2025, 5, 29)));   // Ascension
            Assert.True(Dates.IsHoliday(new DateTime(2025, 6, 9)));    // Whit Monday
            Assert.False(Dates.IsHoliday(new DateTime(2025, 4, 20)));  // Easter Sunday, a Sunday anyway
            Assert.False(Dates.IsHoliday(new DateTime(2024, 12, 24)));
        }
    }
}
