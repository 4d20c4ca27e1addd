/*
 * Tests the project options controller in the shared database. Each test first creates its own
 * projects through Modules.AddProject, so its rows stay apart from those of other tests. The first
 * test builds a WBS tree that carries a deficiency and a photo, makes project letters from letter
 * templates, and deletes a branch in favour of a replacement item. The second seeds one source
 * project with every kind of option, copies them into an empty target, and reads both back in a
 * fresh context.
 */
using System.Linq;
using TALDAREN.Controllers.Projects;
using TALDAREN.Model;
using Xunit;

namespace TALDAREN.Tests.TALDARENControllers.Modules
{
    [Collection("Modules")]
    public class ProjectOptionsControllerTests
    {
        private readonly CoreDatabase db;

        public ProjectOptionsControllerTests(CoreDatabase db) => this.db = db;

        [Fact]
        public void WBSTree_DeletedWithAReplacement_LettersFromTemplates()
        {
            // The controller is bound to this one project, and the WBS items it adds belong to it.
            int projectID = Modules.AddProject(db, "Quay");
            using (var context = db.NewContext())
            {
                context.LetterTemplates.Add(new LetterTemplate { Name = "Notice", Subject = "Defects", LetterStart = "Dear", LetterEnd = "Regards" });
                context.SaveChanges();
            }

            int deficiencyID, photoID, keptID;
            using (var poc = new ProjectOptionsController(db.Manager, projectID, TALDARENInitializer.AdminUserName))
            {
                Assert.True(poc.CanEdit());
                var hall = poc.AddWBSItem("Hall");
                // "Floor 1" is a child of "Hall", so deleting the hall later also removes the
                // floor.
                var floor = poc.AddWBSItem(hall, "Floor 1");
                var kept = poc.AddWBSItem("Yard");
                // The deficiency hangs on the child and the photo on the parent, so both levels of
                // the deleted branch must hand their records over.
                var deficiency = new Deficiency { ProjectID = projectID, WBSItem = floor };
                var photo = new Photo { ProjectID = projectID, WBSItem = hall };
                floor.Deficiencies.Add(deficiency);
                hall.Photos.Add(photo);
                // The stored template becomes a project letter that keeps its name, subject, start
                // and end.
                var letter = poc.CopyStandardLetters().Single();
                Assert.Equal(new[] { "Notice", "Defects", "Dear", "Regards" }, new[] { letter.Name, letter.Subject, letter.LetterStart, letter.LetterEnd });
                Modules.Save(poc);
                deficiencyID = deficiency.ID;
                photoID = photo.ID;
                keptID = kept.ID;

                var errors = 0;
                poc.DataError += (s, e) => errors++;
                // An item cannot replace itself: the call raises one DataError instead of deleting
                // anything.
                poc.DeleteWBSItem(kept, kept);
                Assert.Equal(1, errors);

                // The hall is fetched again through the controller before it is deleted with
                // "Yard" as its replacement.
                poc.DeleteWBSItem(poc.GetWBSItem(hall.ID), kept);
                Modules.Save(poc);
                Assert.Equal(new[] { "Notice" }, poc.GetProjectLetters().Select(x => x.Name));
            }

            using (var context = db.NewContext())
            {
                // Only the replacement is left in the project; the floor went with its parent.
                Assert.Equal(new[] { keptID }, context.WBSItems.Where(x => x.ProjectID == projectID).Select(x => x.ID));
                // The deficiency from the removed child and the photo from the removed parent now
                // both point at the kept item.
                Assert.Equal(keptID, context.Deficiencies.Where(x => x.ID == deficiencyID).Select(x => x.WBSItem.ID).Single());
                Assert.Equal(keptID, context.Photos.Where(x => x.ID == photoID).Select(x => x.WBSItem.ID).Single());
            }
        }

        [Fact]
        public void OptionsAreCopiedFromAnotherProject()
        {
            int sourceID = Modules.AddProject(db, "Source");
            int targetID = Modules.AddProject(db, "Target");
            using (var context = db.NewContext())
            {
                var source = context.Projects.Find(sourceID);
                source.WBSName = "Sections";
                source.DesignPhasesName = "Phases";
                // A two-level tree: the root and one child, both in the source project.
                var root = new WBSItem { Name = "North", ProjectID = sourceID };
                root.Children.Add(new WBSItem { Name = "North 1", ProjectID = sourceID });
                context.WBSItems.Add(root);
                source.Letters.Add(new ProjectLetter { Name = "Reminder" });
                source.ReportTemplates.Add(new ReportTemplate { ReportLogo = new byte[] { 1, 2 } });
                source.EmailLists.Add(new EmailList { Name = "Site team" });
                source.Machines.Add(new Machine { Name = "Crane" });
                source.DesignPhases.Add(new DesignPhase { Name = "Planning", Symbol = "P", Order = 1 });
                source.DrawingKinds.Add(new DrawingKind { Name = "Plan", Symbol = "PL", Order = 1 });
                context.SaveChanges();
            }

            using (var poc = new ProjectOptionsController(db.Manager, targetID, TALDARENInitializer.AdminUserName))
            {
                // The target receives the source's names, its WBS tree and one of each list.
                poc.CopyOptionsFromProject(sourceID, true, true, true);
                Modules.Save(poc);
            }

            using (var context = db.NewContext())
            {
                var target = context.Projects.Find(targetID);
                Assert.Equal(new[] { "Sections", "Phases" }, new[] { target.WBSName, target.DesignPhasesName });
                // The tree arrives with the same shape: one root with one child, two items in all.
                var root = target.WBSItems.Single(x => x.Parent == null);
                Assert.Equal("North", root.Name);
                Assert.Equal(new[] { "North 1" }, root.Children.Select(x => x.Name));
                Assert.Equal(2, target.WBSItems.Count);
                Assert.Equal("Reminder", target.Letters.Single().Name);
                // The logo's bytes are copied with the report template.
                Assert.Equal(new byte[] { 1, 2 }, target.ReportTemplates.Single().ReportLogo);
                Assert.Equal("Site team", target.EmailLists.Single().Name);
                Assert.Equal("Crane", target.Machines.Single().Name);
                Assert.Equal("P", target.DesignPhases.Single().Symbol);
                Assert.Equal("PL", target.DrawingKinds.Single().Symbol);
                // The source keeps its own.
                Assert.Equal(2, context.Projects.Find(sourceID).WBSItems.Count);
            }
        }
    }
}
