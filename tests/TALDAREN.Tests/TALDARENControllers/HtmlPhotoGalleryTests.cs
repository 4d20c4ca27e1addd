/*
 * Exports photos spread over a small WBS tree through HtmlPhotoGallery and checks the written
 * index.html, the copied images, two thumbnail sizes and the template's own files. StorePhoto
 * writes solid PNGs into the directory store of the shared core database under fresh GUIDs, and
 * Export reads them back through each Photo's GUID.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using TALDAREN.Controllers.Photos;
using TALDAREN.Model;
using Xunit;

namespace TALDAREN.Tests.TALDARENControllers
{
    [Collection("Core")]
    public class HtmlPhotoGalleryTests
    {
        private readonly CoreDatabase db;

        public HtmlPhotoGalleryTests(CoreDatabase db) => this.db = db;

        /// <summary>A stored photo file (PNG of the given size) under a new GUID.</summary>
        internal static Guid StorePhoto(CoreDatabase db, int width, int height)
        {
            var guid = Guid.NewGuid();
            using (var bitmap = new Bitmap(width, height))
            {
                using (var graphics = Graphics.FromImage(bitmap))
                    graphics.Clear(Color.SteelBlue);
                // Saved under the bare GUID, without an extension, at the path the test later
                // compares each exported image with.
                bitmap.Save(Path.Combine(db.Connection.DirectoryPath, guid.ToString()), ImageFormat.Png);
            }

            return guid;
        }

        [Fact]
        public void Export_GroupsPhotosByTopWBSItemAndTheItemBelowWithImagesAndThumbnails()
        {
            // The tree is Structure with Walls and Roof below it, and North below Walls; Site,
            // further down, has no WBS item.
            var structure = new WBSItem { Name = "Structure" };
            var walls = new WBSItem { Name = "Walls", Parent = structure };
            var north = new WBSItem { Name = "North", Parent = walls };
            var roof = new WBSItem { Name = "Roof", Parent = structure };
            var photos = new List<Photo>
            {
                new Photo { FileName = "roof.png", Description = "Roof <tiles>", WBSItem = roof, GUID = StorePhoto(db, 400, 200) },
                new Photo { FileName = "north.png", Description = "North wall", WBSItem = north, GUID = StorePhoto(db, 300, 300) },
                new Photo { FileName = "walls.png", Description = "Walls", WBSItem = walls, GUID = StorePhoto(db, 100, 50) },
                new Photo { FileName = "site.png", Description = "Site", GUID = StorePhoto(db, 20, 20) },
            };
            // A fresh folder under the database's folder, so exports from earlier runs do not
            // interfere.
            var target = Path.Combine(db.Folder, "gallery-" + Guid.NewGuid().ToString("N"));

            new HtmlPhotoGallery(new Project { Name = "Bridge & Road" }).Export(target, photos);

            var html = File.ReadAllText(Path.Combine(target, "index.html"));
            Assert.DoesNotContain("##", html);
            // The project name is HTML-encoded: "Bridge & Road" becomes "Bridge &amp; Road".
            Assert.Contains("<title>Bridge &amp; Road</title>", html);
            // without a WBS item first (ordered by the WBS item's full name), then Structure with Roof and Walls (North within Walls)
            Assert.Equal(new[] { "(empty)", "Structure" }, Regex.Matches(html, "<h2>(.*)</h2>").Cast<Match>().Select(m => m.Groups[1].Value));
            Assert.Equal(new[] { "(empty)", "Roof", "Walls" }, Regex.Matches(html, "<h3>(.*)</h3>").Cast<Match>().Select(m => m.Groups[1].Value));
            // The regex takes both class names of each list item and its image link. North lies
            // two levels below Structure, yet it is listed with Walls as the last item, and its
            // second class joins the lower-cased names along its whole WBS path.
            Assert.Equal(new[] { "site.png single first cat1", "roof.png single first structureroof", "walls.png single first structurewalls",
                    "north.png single last structurewallsnorth" },
                Regex.Matches(html, "<li class=\"([^\"]*) ([^\"]*)\"><a href=\"images/([^\"]*)\"").Cast<Match>()
                    .Select(m => m.Groups[3].Value + " " + m.Groups[1].Value + " " + m.Groups[2].Value));
            // Descriptions are encoded as well, in the alt attribute.
            Assert.Contains("alt=\"Roof &lt;tiles&gt;\"", html);

            foreach (var photo in photos)
                Assert.Equal(File.ReadAllBytes(Path.Combine(db.Connection.DirectoryPath, photo.GUID.ToString())),
                    File.ReadAllBytes(Path.Combine(target, "images", photo.FileName)));
            // Roof's 400 by 200 image gives a 150 by 75 thumbnail, keeping the 2:1 ratio, while
            // Site's 20 by 20 image is not enlarged.
            using (var thumb = Image.FromFile(Path.Combine(target, "images", "roof_thumb.png")))
                Assert.Equal(new Size(150, 75), thumb.Size);
            using (var thumb = Image.FromFile(Path.Combine(target, "images", "site_thumb.png")))
                Assert.Equal(new Size(20, 20), thumb.Size);
            // the template's own files
            Assert.True(File.Exists(Path.Combine(target, "css", "gallery.css")));
            Assert.True(File.Exists(Path.Combine(target, "js", "gallery.js")));
            Assert.True(File.Exists(Path.Combine(target, "images", "background.png")));
        }
    }
}
