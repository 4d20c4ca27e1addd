/*
 * Checks the general application settings controller and the attachments controller on the shared
 * core database. It covers the version update, the standard logo, the online user count and
 * visible projects per user. It also covers uploading, replacing and downloading attachment files
 * in the fixture's file folder. Setup goes straight through a context, checks go through the
 * controllers, and final values are read back through a fresh context.
 */
using System;
using System.IO;
using System.Linq;
using TALDAREN.Controllers.General;
using TALDAREN.Model;
using Xunit;

namespace TALDAREN.Tests.TALDARENControllers
{
    [Collection("Core")]
    public class ApplicationSettingsTests
    {
        private readonly CoreDatabase db;

        public ApplicationSettingsTests(CoreDatabase db) => this.db = db;

        [Fact]
        public void Version_StandardLogo_UsersOnline_AndProjects()
        {
            using (var context = db.NewContext())
            {
                // Another test of the collection removes all settings rows, so one is added only
                // when none remains.
                if (!context.ApplicationSettings.Any())
                    context.ApplicationSettings.Add(new ApplicationSetting { Version = "0.0.1" });
                context.Logos.Add(new Logo { Data = new byte[] { 1 }, IsStandard = false });
                context.Logos.Add(new Logo { Data = new byte[] { 2, 3 }, IsStandard = true });
                context.SaveChanges();
            }

            // No connection manager is passed in; the database it changes is the fixture's, which
            // the fixture made the current connection.
            using (var controller = new ApplicationSettingsController())
            {
                controller.UpdateVersionNumber("2.5.1");
                Assert.True(controller.SaveChanges());
                Assert.Equal(new byte[] { 2, 3 }, controller.GetStandardLogo());

                // Counted before adding an online user, since other tests may have left some; only
                // the increase by one is checked.
                int online = controller.GetUsersOnline();
                using (var context = db.NewContext())
                {
                    context.Users.Add(new User { UserName = "online", Online = true });
                    context.SaveChanges();
                }
                Assert.Equal(online + 1, controller.GetUsersOnline());

                // The administrator sees every project, a user without role only the shared ones, an unknown user none.
                using (var context = db.NewContext())
                    Assert.Equal(context.Projects.Count(), controller.GetVisibleProjects("ADMIN").Count);
                Assert.Empty(controller.GetVisibleProjects("online"));
                // An unknown user gives null, not an empty list.
                Assert.Null(controller.GetVisibleProjects("nobody"));
            }

            using (var context = db.NewContext())
                Assert.Equal("2.5.1", context.ApplicationSettings.First().Version);
        }

        [Fact]
        public void Attachments_AreUploadedAndDownloaded()
        {
            var file = Path.Combine(db.Folder, "plan.txt");
            File.WriteAllText(file, "ground floor");
            var attachment = new CompanyAttachment();

            // The file manager's events reach each controller, not only the first one made.
            using (new AttachmentsController())
            {
            }
            using (var controller = new AttachmentsController())
            {
                int downloads = 0;
                controller.FileDownloading += (s, e) => downloads++;
                // The upload returns the new file Guid and sets it on the attachment as well.
                var id = controller.UploadFile(file, attachment);
                Assert.Equal(id, attachment.GUID);
                // The file is stored in the fixture's files folder with its Guid as file name.
                Assert.True(File.Exists(Path.Combine(db.Connection.DirectoryPath, id.ToString())));
                Assert.Equal(File.ReadAllBytes(file), controller.DownloadFile(attachment));
                Assert.Equal(1, downloads);

                // A new upload replaces the attachment's file.
                File.WriteAllText(file, "first floor");
                var second = controller.UploadFile(file, attachment);
                Assert.NotEqual(id, second);
                // The replaced file is removed from the store.
                Assert.False(File.Exists(Path.Combine(db.Connection.DirectoryPath, id.ToString())));
                Assert.Equal("first floor", System.Text.Encoding.UTF8.GetString(controller.DownloadFile(attachment)));

                // A file that cannot be uploaded leaves the attachment with its file.
                Assert.Null(controller.UploadFile(Path.Combine(db.Folder, "missing.txt"), attachment));
                Assert.Equal(second, attachment.GUID);
                Assert.Equal("first floor", System.Text.Encoding.UTF8.GetString(controller.DownloadFile(attachment)));

                // An attachment with no file gives null.
                Assert.Null(controller.DownloadFile(new CompanyAttachment()));
            }
        }
    }
}
