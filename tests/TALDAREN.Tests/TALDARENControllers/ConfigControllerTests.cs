/*
 * Runs the file cleanup of the configuration controller: a stored file no row points at is listed
 * for deletion, a row pointing at a file never stored is listed for clearing, and a referenced
 * file is left alone.
 */
using System;
using System.IO;
using System.Linq;
using TALDAREN.Controllers.Configuration;
using TALDAREN.Controllers.Files;
using TALDAREN.Model;
using Xunit;

namespace TALDAREN.Tests.TALDARENControllers
{
    [Collection("Core")]
    public class ConfigControllerTests
    {
        private readonly CoreDatabase db;

        public ConfigControllerTests(CoreDatabase db) => this.db = db;

        [Fact]
        public void Cleanup_DeletesOrphanFiles_AndClearsMissingFiles()
        {
            var files = FileManagerFactory.Instance.FileManager;
            var kept = files.Upload(new byte[] { 1, 2, 3 });
            var orphan = files.Upload(new byte[] { 4, 5 });
            // A Guid under which no file was ever uploaded, given to an employee as a missing
            // file.
            var missing = Guid.NewGuid();
            int attachmentID, employeeID;
            using (var context = db.NewContext())
            {
                var attachment = context.CompanyAttachments.Add(new CompanyAttachment { GUID = kept, FileName = "kept.txt" });
                var employee = context.Employees.Add(new Employee { FirstName = "Carl", LastName = "C.", GUID = missing });
                context.SaveChanges();
                attachmentID = attachment.ID;
                employeeID = employee.ID;
            }

            using (var controller = new ConfigController())
            {
                var list = controller.GetFilesToCleanup();
                Assert.Contains(list, x => (x as DeleteAttachmentFileInfo)?.FileName == orphan.ToString());
                Assert.DoesNotContain(list, x => (x as DeleteAttachmentFileInfo)?.FileName == kept.ToString());
                // Single relies on this employee being the only row in the shared database
                // pointing at a missing file.
                Assert.Single(list.OfType<ClearAttachmentInfo>());

                // CleanupFiles returns how many entries it handled, here all of them.
                Assert.Equal(list.Count, controller.CleanupFiles(list));
            }

            Assert.Null(files.Download(orphan));
            Assert.Equal(new byte[] { 1, 2, 3 }, files.Download(kept));
            using (var context = db.NewContext())
            {
                // The employee's missing reference is cleared to null.
                Assert.Null(context.Employees.Find(employeeID).GUID);
                Assert.Equal(kept, context.CompanyAttachments.Find(attachmentID).GUID);
            }
        }
    }
}
