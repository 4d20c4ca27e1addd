/*
 * Adds, copies and deletes links through one LinksController and saves, then opens a second
 * controller to check what reached the database.
 */
using System;
using System.Linq;
using TALDAREN.Controllers.Links;
using Xunit;

namespace TALDAREN.Tests.TALDARENControllers
{
    [Collection("Core")]
    public class LinksControllerTests
    {
        private readonly CoreDatabase db;

        public LinksControllerTests(CoreDatabase db) => this.db = db;

        [Fact]
        public void Links_AddCopyAndDelete()
        {
            int linkID, copyID;
            using (var links = new LinksController(db.Manager, "admin"))
            {
                Assert.True(links.CanEdit() && links.CanPrint());
                var link = links.AddLink();
                link.Area = "Suppliers";
                link.Category = "Concrete";
                link.Date = new DateTime(2024, 5, 1);
                link.Description = "Price list";
                link.URL = "http://concrete.example/prices";
                link.Usage = "Orders";
                // The copy is taken before saving and gets its own ID on save, different from the
                // original's.
                var copy = links.CopyLink(link);
                // A link added and deleted before saving leaves no row; the null-URL check below
                // relies on that.
                var discarded = links.AddLink();
                links.DeleteLink(discarded);
                Assert.True(links.SaveChanges());
                linkID = link.ID;
                copyID = copy.ID;
                Assert.NotEqual(linkID, copyID);
                // Exactly the original and its copy match these fields.
                Assert.Equal(2, links.GetLinks().Count(x => x.URL == "http://concrete.example/prices" && x.Date == link.Date && x.Usage == "Orders"));
                links.DeleteLink(links.GetLink(copyID));
                Assert.True(links.SaveChanges());
            }
            // A new controller reads from the database, so the deleted copy is gone and the
            // original is kept.
            using (var links = new LinksController(db.Manager, "admin"))
            {
                Assert.Null(links.GetLink(copyID));
                Assert.Equal("Price list", links.GetLink(linkID).Description);
                Assert.DoesNotContain(links.GetLinks(), x => x.URL == null);
            }
        }
    }
}
