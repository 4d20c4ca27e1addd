using System;
using System.IO;
using System.Linq;
using TALDAREN.Controllers.Deficiencies;
using TALDAREN.Controllers.Files;
using TALDAREN.Model;
using TALDAREN.Tests.DailyReports;
using TALDAREN.Tests.TALDARENControllers;
using Xunit;

namespace TALDAREN.Tests.Deficiencies
{
    [Collection("Core")]
    public class DeficienciesControllerTests
    {
        private readonly CoreDatabase db;

        public DeficienciesControllerTests(CoreDatabase db)
        {
            this.db = db;
            using (var context = db.NewContext())
            {
                if (!context.DeficiencyStatuses.Any())
                {
                    context.DeficiencyStatuses.Add(new DeficiencyStatus { NameDE = "Done", Order = 2 });
                    context.DeficiencyStatuses.Add(new DeficiencyStatus { NameDE = "Open", Order = 1 });
                    context.DeficiencyTypes.Add(new DeficiencyType { NameDE = "Crack", Order = 1 });
                    context.SaveChanges();
                }
            }
        }

        [Fact]
        public void DeficienciesNumberedPerProjectWithHistoryCausersCopiesAndNewFromOld()
        {
            var site = new Site(db, "Tunnel");
            var other = new Site(db, "Viaduct");
            var file = Path.Combine(db.Folder, "crack.txt");
            File.WriteAllText(file, "crack photo notes");
            using (var c = new DeficienciesController(db.Manager, site.ProjectID, Site.UserName))
            {
                var errors = Site.Errors(c);
                Assert.True(c.CanEdit() && c.CanPrint() && !c.CanEditAsClient());
                Assert.Equal(new[] { "Open", "Done" }, c.GetDeficiencyStatuses().Select(x => x.NameDE));
                var company = c.GetCompany(site.CompanyID);

                var first = c.AddDeficiency();
                first.Description = "Crack in wall";
                first.IsInternal = true;
                first.DeficiencyType = c.GetDeficiencyTypes().First();
                var causer = c.AddDeficiencyCauser(first, company);
                causer.Deadline = new DateTime(2024, 7, 1);
                var attachment = c.AddAttachment(first, file);
                Assert.True(c.SaveChanges());
                Assert.Equal(new object[] { 1, "Open", "Sam Site", "Sam Site", false },
                    new object[] { first.Number, first.Status.NameDE, first.EnteredBy, first.StatusEnteredBy, first.EnteredByClient });
                Assert.Equal("Open", c.GetDeficiencyCausers(first).Single().Status.NameDE);
                Assert.Equal(causer.ID, c.GetDeficiencyCauser(first, company).ID);

                c.AddDeficiencyHistoryItem(first, "Done", new DateTime(2024, 7, 1), "Injected");
                Assert.True(c.SaveChanges());
                var history = c.GetDeficiencyHistory(first);
                Assert.Equal(new[] { TALDAREN.ResX.TALDAREN.DeficiencyCreated, "Done" }, history.Select(x => x.Status));
                Assert.Equal(new[] { "Sam Site", "Site Builders", "Injected" }, new[] { history[1].Employee, history[1].Company, history[1].Comment });

                // A copy has its own number and its own copy of the attachment's file, and stays internal.
                var copy = c.CopyDeficiency(first);
                Assert.True(c.SaveChanges());
                Assert.Equal(2, copy.Number);
                Assert.True(copy.IsInternal);
                Assert.Equal(company.ID, c.GetDeficiencyCausers(copy).Single().CompanyID);
                var copied = c.GetAttachments(copy).Single();
                Assert.NotEqual(attachment.GUID, copied.GUID);
                Assert.Equal("crack photo notes", System.Text.Encoding.UTF8.GetString(FileManagerFactory.Instance.FileManager.Download(copied.GUID.Value)));

                // A new deficiency from an old one: new number, the old causers and texts, its own history.
                var renewed = c.CreateNew(first);
                Assert.True(c.SaveChanges());
                Assert.Equal(3, renewed.Number);
                Assert.Equal(new DateTime(2024, 7, 1), c.GetDeficiencyCausers(renewed).Single().Deadline);
                Assert.Equal("Crack", c.GetDeficiency(renewed.ID).DeficiencyType.NameDE);
                Assert.Single(c.GetDeficiencyHistory(renewed));

                first.IsClosed = true;
                Assert.True(c.SaveChanges());
                Assert.Equal(new int?[] { 2, 3 }, c.GetOpenDeficiencies().Select(x => x.Number).OrderBy(x => x));
                Assert.Equal(3, c.GetDeficiencies().Count);

                c.DeleteDeficiency(copy);
                Assert.True(c.SaveChanges());
                Assert.Null(c.GetDeficiency(copy.ID));
                Assert.Empty(errors);
            }

            // Numbers are per project, and so is the look-up by number (it used to find the number in any project).
            using (var c = new DeficienciesController(db.Manager, other.ProjectID, Site.UserName))
            {
                var own = c.AddDeficiency();
                Assert.True(c.SaveChanges());
                Assert.Equal(1, own.Number);
                Assert.Equal(own.ID, c.GetDeficiencyByNumber(1).ID);
            }

            // A user without an employee records a deficiency and a causer under no name.
            using (var context = db.NewContext())
            {
                context.Users.Add(new User { UserName = "visitor" });
                context.SaveChanges();
            }
            using (var c = new DeficienciesController(db.Manager, other.ProjectID, "visitor"))
            {
                var recorded = c.AddDeficiency();
                var causer = c.AddDeficiencyCauser(recorded, c.GetCompany(other.CompanyID));
                Assert.True(c.SaveChanges());
                Assert.Equal(new object[] { 2, null, null, null }, new object[] { recorded.Number, recorded.StatusEnteredBy, recorded.EnteredBy, causer.StatusEnteredBy });
            }
        }

        /// <summary>
        /// The seeded administrator records deficiencies as an employee; an edit reverted is not saved; a deficiency is
        /// deleted with its history.
        /// </summary>
        [Fact]
        public void AsAdmin_EditRevertedAndDeficiencyDeletedWithItsHistory()
        {
            var site = new Site(db, "Pier");
            using (var c = new DeficienciesController(db.Manager, site.ProjectID, TALDARENInitializer.AdminUserName))
            {
                var errors = Site.Errors(c);
                var deficiency = c.AddDeficiency();
                c.AddDeficiencyCauser(deficiency, c.GetCompany(site.CompanyID));
                c.AddDeficiencyHistoryItem(deficiency, "Open", new DateTime(2024, 7, 1), "Seen");
                Assert.True(c.SaveChanges());
                Assert.Equal(TALDARENInitializer.AdminRoleName, c.GetDeficiencyHistory(deficiency)[1].Employee);

                deficiency.Comments = "edited";
                c.RevertChanges();
                Assert.False(c.HasChanges());
                Assert.Null(deficiency.Comments);

                // A reference changed and reverted, and a deletion reverted, are not saved.
                deficiency.Status = c.GetDeficiencyStatuses().Single(x => x.NameDE == "Done");
                c.RevertChanges();
                Assert.False(c.HasChanges());
                Assert.Equal("Open", deficiency.Status.NameDE);
                c.DeleteDeficiency(deficiency);
                c.RevertChanges();
                deficiency.Comments = "kept";
                Assert.True(c.SaveChanges(), string.Join("\n", errors));
                var saved = c.GetDeficiency(deficiency.ID);
                Assert.Equal(new object[] { "kept", "Open", 2 }, new object[] { saved.Comments, saved.Status.NameDE, c.GetDeficiencyHistory(deficiency).Count });

                c.DeleteDeficiency(deficiency);
                Assert.True(c.SaveChanges(), string.Join("\n", errors));
                Assert.Null(c.GetDeficiency(deficiency.ID));
                Assert.Empty(errors);
            }
        }

        /// <summary>
        /// A revert deletes only the files uploaded since the last save, and keeps the files of deletions it undoes; a save
        /// that fails keeps the files of the deletions it did not save.
        /// </summary>
        [Fact]
        public void AttachmentFilesKeptWhenLaterChangesReverted()
        {
            var site = new Site(db, "Quay");
            var file = Path.Combine(db.Folder, "quay.txt");
            File.WriteAllText(file, "quay notes");
            using (var c = new DeficienciesController(db.Manager, site.ProjectID, Site.UserName))
            {
                var deficiency = c.AddDeficiency();
                var attachment = c.AddAttachment(deficiency, file);
                Assert.True(c.SaveChanges());
                deficiency.Comments = "edited";
                c.RevertChanges();
                c.DeleteAttachment(attachment);
                c.RevertChanges();
                deficiency.Comments = "saved";
                Assert.True(c.SaveChanges());
                Assert.Equal(attachment.ID, c.GetAttachments(deficiency).Single().ID);
                Assert.Equal("quay notes", System.Text.Encoding.UTF8.GetString(FileManagerFactory.Instance.FileManager.Download(attachment.GUID.Value)));

                // A save that fails (a causer without its company) keeps the file of a deleted attachment.
                c.DeleteAttachment(attachment);
                c.AddDeficiencyCauser(deficiency, null);
                Assert.False(c.SaveChanges());
                Assert.Equal("quay notes", System.Text.Encoding.UTF8.GetString(FileManagerFactory.Instance.FileManager.Download(attachment.GUID.Value)));
            }
        }

        [Fact]
        public void OccasionsKeepAttendeesAndDistribution()
        {
            var site = new Site(db, "Lock");
            using (var c = new DeficienciesController(db.Manager, site.ProjectID, Site.UserName))
            {
                var errors = Site.Errors(c);
                var sam = c.GetEmployee(site.EmployeeID);
                var late = c.AddOccasion();
                late.Date = new DateTime(2024, 9, 2);
                var early = c.AddOccasion();
                early.Date = new DateTime(2024, 8, 1);
                c.AddOccasionAttendee(early, sam);
                c.AddOccasionDistributionItem(early, sam);
                Assert.True(c.SaveChanges());

                Assert.Equal(new[] { early.ID, late.ID }, c.GetOccasions().Select(x => x.ID));
                Assert.False(early.EnteredByClient);
                Assert.Equal("Sam Site", c.GetOccasionAttendees(early).Single().Employee.Name);
                Assert.Equal("Sam Site", c.GetOccasionDistributionItems(early).Single().Employee.Name);

                c.DeleteOccasion(early);
                Assert.True(c.SaveChanges());
                Assert.Equal(new[] { late.ID }, c.GetOccasions().Select(x => x.ID));
                Assert.Empty(errors);
            }
            using (var context = db.NewContext())
                Assert.False(context.DeficiencyOccasionAttendees.Any() || context.DeficiencyOccasionDistributionItems.Any());
        }
    }
}
