/*
 * Tests the drawings controller per project. It covers number schemes parsed from file names,
 * versions with files, changes and history, and copying and deleting drawings. It also covers
 * catalogues copied from the template library, transmittals and export to folders. Each test makes
 * its own project so its drawings stay apart in the shared database. Controllers are opened
 * through Open so every DataError lands in the errors list, which each test checks is empty at the
 * end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TALDAREN.Controllers.Drawings;
using TALDAREN.Model;
using Xunit;

namespace TALDAREN.Tests.TALDARENControllers
{
    [Collection("Core")]
    public class DrawingsControllerTests
    {
        private readonly CoreDatabase db;
        /// <summary>
        /// xUnit makes a new instance of the class for each test, so this list holds only the
        /// errors of the running test, from every controller it opened.
        /// </summary>
        private readonly List<Exception> errors = new List<Exception>();

        public DrawingsControllerTests(CoreDatabase db) => this.db = db;

        private int NewProject()
        {
            using (var context = db.NewContext())
            {
                // A Guid in the name keeps projects of repeated runs apart.
                var project = context.Projects.Add(new Project { Name = "Drawings " + Guid.NewGuid().ToString("N") });
                context.SaveChanges();
                return project.ID;
            }
        }

        private DrawingsController Open(int projectID)
        {
            var controller = new DrawingsController(db.Manager, projectID, "admin");
            // Failures are reported through DataError, so each controller's errors are collected
            // for the test's checks.
            controller.DataError += (s, e) => errors.Add(e.ErrorException);
            return controller;
        }

        private string NewFile(string name, string text)
        {
            // Each file gets its own fresh folder, so files of the same name in one test don't
            // overwrite each other.
            var file = Path.Combine(Directory.CreateDirectory(Path.Combine(db.Folder, Guid.NewGuid().ToString("N"))).FullName, name);
            File.WriteAllText(file, text);
            return file;
        }

        // SaveChanges reports a failed save through DataError only.
        private void Save(DrawingsController controller)
        {
            Assert.True(controller.SaveChanges());
            Assert.Empty(errors);
        }

        /// <summary>
        /// Stored files live in the directory file store with their Guid as file name.
        /// </summary>
        private string StoredFile(Guid? id) => Path.Combine(db.Connection.DirectoryPath, id.ToString());

        [Fact]
        public void NumberScheme_NextNumber_ValidatedSetParsedFromFileNameAndApplied()
        {
            int projectID = NewProject();
            // Kind symbol, hyphen, phase symbol, a three-digit number, hyphen, index; e.g.
            // "AR-E012-C" splits into AR, E, 012 and C.
            const string scheme = "#drawingkind#-#designphase##number3#-#index#";
            using (var c = Open(projectID))
            {
                Assert.True(c.DrawingNumberIsValid(scheme));
                // An unclosed token makes the scheme invalid.
                Assert.False(c.DrawingNumberIsValid("#drawingkind-#number3#"));
                Assert.False(c.DrawingNumberIsValid("AR/#number#"));
                Assert.False(c.DrawingNumberIsValid(null));

                var kind = c.AddDrawingKind("Architecture", "AR");
                var phase = c.AddDesignPhase("Execution", "E");
                // a kind without a symbol, listed first, matches no file name
                c.AddDrawingKind("Sketch", null).Order = -1;
                c.SetDrawingNumberDefinition(scheme);
                var first = c.AddDrawing();
                // The first drawing of a project gets "1".
                Assert.Equal("1", first.Number);
                first.Number = "7";
                Save(c);

                // The next number follows the highest numeric one.
                var drawing = c.AddDrawing();
                // 7 was saved as the highest, so the next is 8.
                Assert.Equal("8", drawing.Number);
                var version = c.AddDrawingVersion(drawing);

                Assert.True(c.CheckFileName("AR-E012-C.pdf", out string message), message);
                Assert.False(c.CheckFileName("XY-E012-C.pdf", out message));
                // The message names the part that did not match, in the resource text's wording.
                Assert.Contains("Planart", message);
                Assert.False(c.CheckFileName("AR-X012-C.pdf", out message));
                Assert.Contains("Planungsphase", message);
                // a number with dots; a date too short
                Assert.True(c.CheckFileName("AR.E012.C.pdf", "#drawingkind#.#designphase##number3#.#index#", out message), message);
                Assert.False(c.CheckFileName("AR-0612.pdf", "#drawingkind#-#date#", out message));
                Assert.Contains("date", message);

                // #number3# keeps the leading zero, so the drawing's number becomes "034" and the
                // version's index "D".
                Assert.True(c.SetDataFromFileName(version, "#drawingkind#.#designphase##number3#.#index#", "AR.E034.D.pdf"));
                Assert.Equal(new[] { "034", "D" }, new[] { drawing.Number, version.Index });
                Assert.False(c.SetDataFromFileName(version, "#drawingkind#-#date#", "AR-0612.pdf"));
                // An empty index fails the parse.
                Assert.False(c.SetDataFromFileName(version, "#drawingkind#-#index#", "AR-.pdf"));

                Assert.True(c.SetDataFromFileName(version, c.GetDrawingNumberDefinition(), "AR-E012-C.pdf"));
                // With the stored scheme, the kind and phase symbols resolve to the very catalogue
                // objects added above.
                Assert.Same(kind, drawing.DrawingKind);
                Assert.Same(phase, version.DesignPhase);
                Assert.Equal("012", drawing.Number);
                Assert.Equal("C", version.Index);
                Save(c);

                // The scheme applied to the drawing's data gives its number back.
                Assert.Equal("AR-E012-C", c.GetDrawingNumberFromData(drawing));
            }

            using (var c = Open(projectID))
            {
                Assert.Equal(scheme, c.GetDrawingNumberDefinition());
                // Before refreshing, the stored numbers are the plain ones set earlier.
                Assert.Equal(new[] { "012", "7" }, c.GetDrawings().Select(x => x.Number));
                // refreshed from the scheme: a drawing without a version keeps its number
                c.RefreshDrawingsNumbers();
                Assert.Equal(new[] { "AR-E012-C", "7" }, c.GetDrawings().Select(x => x.Number));
            }
            using (var c = Open(NewProject()))
            {
                // no scheme: the numbers stay
                c.AddDrawingVersion(c.AddDrawing());
                Save(c);
                c.RefreshDrawingsNumbers();
                // The drawing keeps "1" since this project has no scheme.
                Assert.Equal("1", c.GetDrawings().Single().Number);
            }
            Assert.Empty(errors);
        }

        [Fact]
        public void Versions_Files_Changes_History_Copy_Delete()
        {
            int projectID = NewProject();
            var file = NewFile("plan-a.pdf", "ground floor");
            var target = Directory.CreateDirectory(Path.Combine(db.Folder, Guid.NewGuid().ToString("N"))).FullName;
            using (var c = Open(projectID))
            {
                var drawing = c.AddDrawing();
                var v1 = c.AddDrawingVersion(drawing);
                Save(c);
                var v2 = c.AddDrawingVersion(drawing);
                // The first version's index is "_", the next "A".
                Assert.Equal(new[] { "_", "A" }, new[] { v1.Index, v2.Index });
                // Adding a version after a save locks the one before and makes the new one
                // current.
                Assert.True(v1.Locked);
                Assert.Same(v2, drawing.CurrentVersion);
                v2.Index = "AZ";
                var v3 = c.AddDrawingVersion(drawing);
                // Indexes count in letters like spreadsheet columns: after "AZ" the Z rolls over
                // to A and carries, giving "BA".
                Assert.Equal("BA", v3.Index);

                // The file is uploaded with the version and can be downloaded again.
                var drawingFile = c.AddDrawingFile(v3, file);
                Assert.Equal("plan-a.pdf", drawingFile.FileName);
                // The file is uploaded when added, before any save.
                Assert.True(File.Exists(StoredFile(drawingFile.GUID)));
                c.AddDrawingChange(v3).Description = "walls moved";
                Save(c);
                Assert.Equal(File.ReadAllBytes(file), c.DownloadFile(drawingFile));
                c.DownloadFile(drawing, target, true);
                Assert.Equal("ground floor", File.ReadAllText(Path.Combine(target, "plan-a.pdf")));
                // Downloading writes history entries, which this save commits; the history below
                // lists the download.
                Save(c);

                Assert.Equal("walls moved", c.GetDrawingChanges(drawing).Single().Description);
                Assert.Single(c.GetDrawingChanges(v3));
                var history = c.GetHistory(drawing).Select(x => x.Action).ToList();
                // One entry per added version, three in all.
                Assert.Equal(3, history.Count(x => x == ResX.TALDAREN.DrawingVersionAdded));
                Assert.Contains(ResX.TALDAREN.DrawingFileAdded + " (plan-a.pdf)", history);
                Assert.Contains(string.Format(ResX.TALDAREN.FileDownloaded, "plan-a.pdf"), history);

                // A copy takes the current version with its own copy of the file, noted in the copy's history.
                var copy = c.CopyDrawing(drawing);
                Save(c);
                // The copy's note goes only to the copy; the original still has one
                // DrawingFileAdded entry.
                Assert.Single(c.GetHistory(drawing), x => x.Action == ResX.TALDAREN.DrawingFileAdded + " (plan-a.pdf)");
                Assert.Contains(ResX.TALDAREN.DrawingFileAdded + " (plan-a.pdf)", c.GetHistory(copy).Select(x => x.Action));
                var copiedFile = copy.CurrentVersion.Files.Single();
                // Only the current version, index "BA", is copied, together with its change.
                Assert.Equal(new[] { "BA" }, copy.Versions.Select(x => x.Index));
                Assert.Equal("walls moved", copy.CurrentVersion.Changes.Single().Description);
                // The copy's file has its own Guid, a separate stored file with the same content.
                Assert.NotEqual(drawingFile.GUID, copiedFile.GUID);
                Assert.Equal(File.ReadAllBytes(file), c.DownloadFile(copiedFile));

                // Deleting the current version unlocks the one before and deletes its file.
                c.DeleteCurrentDrawingVersion(drawing);
                Save(c);
                Assert.Same(v2, drawing.CurrentVersion);
                Assert.False(v2.Locked);
                // The deleted version's stored file is removed.
                Assert.False(File.Exists(StoredFile(drawingFile.GUID)));

                c.DeleteDrawing(copy);
                Save(c);
                // Deleting the copy removes its stored file too.
                Assert.False(File.Exists(StoredFile(copiedFile.GUID)));
            }

            using (var c = Open(projectID))
            {
                var drawing = c.GetDrawings().Single();
                // Two versions remain, the second with "AZ" as set before the third was added.
                Assert.Equal(new[] { "_", "AZ" }, c.GetDrawingVersions(drawing).Select(x => x.Index));
                Assert.Contains(ResX.TALDAREN.DrawingVersionDeleted, c.GetHistory(drawing).Select(x => x.Action));
            }
            Assert.Empty(errors);
        }

        [Fact]
        public void Catalogues_AddedCopiedFromTemplatesAndDeletedFromDrawings()
        {
            int projectID = NewProject();
            int drawingID;
            using (var context = db.NewContext())
            {
                context.DesignPhaseTemplates.Add(new DesignPhaseTemplate { Name = "Planning", Symbol = "P", Order = 2 });
                context.DesignStateTemplates.Add(new DesignStateTemplate { Name = "Approved", Symbol = "AP", Order = 1 });
                context.DrawingKindTemplates.Add(new DrawingKindTemplate { Name = "Structure", Symbol = "ST", Order = 3 });
                context.DrawingTypeTemplates.Add(new DrawingTypeTemplate { Name = "Section", Symbol = "S", Order = 4 });
                context.Companies.Add(new Company { Name = "Design office" });
                context.SaveChanges();
            }

            using (var c = Open(projectID))
            {
                // A designer is made from a company found in the database.
                var designer = c.AddDesigner(c.GetCompanies().Single(x => x.Name == "Design office"));
                designer.Symbol = "DO";
                c.AddDesignPhase("Draft", "D").Order = 1;
                var state = c.AddDesignState("Released", "R");
                var kind = c.AddDrawingKind("Architecture", "AR");
                var type = c.AddDrawingType("Plan", "P");
                var attribute = c.AddCustomAttribute("Fire", "F");
                // Single relies on the library holding just this one design phase template; the
                // copy takes name, symbol and order from it and the current project's ID.
                var phase = c.AddDesignPhasesFromLibrary().Single();
                Assert.Equal(new object[] { "Planning", "P", 2, projectID }, new object[] { phase.Name, phase.Symbol, phase.Order, phase.ProjectID });
                c.AddDesignStatesFromLibrary();
                c.AddDrawingKindsFromLibrary();
                c.AddDrawingTypesFromLibrary();
                var drawing = c.AddDrawing();
                drawing.Designer = designer;
                drawing.DrawingKind = kind;
                drawing.DrawingType = type;
                drawing.CustomAttribute = attribute;
                var version = c.AddDrawingVersion(drawing);
                version.DesignPhase = phase;
                version.DesignState = state;
                Save(c);
                drawingID = drawing.ID;

                // Lists come back in order, e.g. Planning (order 2) after Draft (order 1).
                Assert.Equal(new[] { "Draft", "Planning" }, c.GetDesignPhases().Select(x => x.Name));
                Assert.Equal(new[] { "Released", "Approved" }, c.GetDesignStates().Select(x => x.Name));
                Assert.Equal(new[] { "Architecture", "Structure" }, c.GetDrawingKinds().Select(x => x.Name));
                Assert.Equal(new[] { "Plan", "Section" }, c.GetDrawingTypes().Select(x => x.Name));
                Assert.Equal("Fire", c.GetCustomAttributes().Single().Name);
                Assert.Equal("Design office", c.GetDesigners().Single().Company.Name);

                // Every catalogue entry the drawing and its version use is deleted.
                c.DeleteDesigner(designer);
                c.DeleteDesignPhase(phase);
                c.DeleteDesignState(state);
                c.DeleteDrawingKind(kind);
                c.DeleteDrawingType(type);
                c.DeleteCustomAttribute(attribute);
                Save(c);
            }

            using (var c = Open(projectID))
            {
                var drawing = c.GetDrawing(drawingID);
                // Deleting the entries clears the references on drawing and version to null
                // instead of failing the save.
                Assert.Equal(new object[] { null, null, null, null, null, null },
                    new object[] { drawing.Designer, drawing.DrawingKind, drawing.DrawingType, drawing.CustomAttribute, drawing.CurrentVersion.DesignPhase, drawing.CurrentVersion.DesignState });
                Assert.Empty(c.GetDesigners());
                // Only entries that were not deleted remain, such as Draft and the library's
                // Structure.
                Assert.Equal(new[] { "Draft" }, c.GetDesignPhases().Select(x => x.Name));
                Assert.Equal(new[] { "Structure" }, c.GetDrawingKinds().Select(x => x.Name));
                Assert.Empty(c.GetCustomAttributes());
            }
            Assert.Empty(errors);
        }

        [Fact]
        public void Transmittals_OutgoingAndIncomingWithDrawings()
        {
            int projectID = NewProject();
            using (var c = Open(projectID))
            {
                var drawing = c.AddDrawing();
                var version = c.AddDrawingVersion(drawing);
                Save(c);

                // Marked as needing a response, so an answer can be recorded against it.
                var outgoing = c.AddOutgoingSendingItem();
                outgoing.SendingNumber = "T-1";
                outgoing.SentBy = "Site";
                outgoing.SentTo = "Client";
                outgoing.Medium = "Mail";
                outgoing.IsResponseNeeded = true;
                // A sending drawing links a drawing version with an amount and a format.
                var sent = c.AddSendingDrawing(outgoing, version);
                sent.Amount = 2;
                sent.Format = "A1";
                Save(c);

                // The answer takes the drawings and swaps sender and receiver; the request gets its response.
                var incoming = c.AddIncomingSendingItem(outgoing);
                // The answer swaps sender and receiver and keeps the sending number and the
                // medium.
                Assert.Equal(new[] { "Client", "Site", "T-1", "Mail" }, new[] { incoming.SentBy, incoming.SentTo, incoming.SendingNumber, incoming.Medium });
                Assert.NotNull(outgoing.ResponseReceived);
                Save(c);
            }

            using (var c = Open(projectID))
            {
                var items = c.GetSendingItems();
                // The list's details are loaded by a separate call before the incoming item's
                // drawings and the response are read.
                c.LoadSendingItemsDetails(items);
                var incoming = items.OfType<IncomingSendingItem>().Single();
                var received = c.GetSendingDrawings(incoming).Single();
                // The received entry keeps amount and format and points at the version with index
                // "_".
                Assert.Equal(new object[] { 2, "A1", "_" }, new object[] { received.Amount, received.Format, received.Drawing.Index });
                Assert.NotNull(items.OfType<OutgoingSendingItem>().Single().ResponseReceived);

                // A reply to the incoming item swaps the parties back and takes its drawings.
                var reply = c.AddOutgoingSendingItem(incoming);
                Assert.Equal(new[] { "Site", "Client" }, new[] { reply.SentBy, reply.SentTo });
                Assert.Same(received.Drawing, reply.SendingDrawings.Single().Drawing);
                c.DeleteSendingItem(incoming);
                Save(c);
                // The original outgoing item and the reply remain; the reply was saved along with
                // the delete.
                Assert.Equal(2, c.GetSendingItems().Count);
                // The deleted item's drawings went with it.
                Assert.Empty(c.GetSendingDrawings(incoming));
            }
            Assert.Empty(errors);
        }

        [Fact]
        public void ExportAllDrawings_CurrentVersionsOrAllIntoKindAndPhaseFolders()
        {
            int projectID = NewProject();
            var export = Directory.CreateDirectory(Path.Combine(db.Folder, Guid.NewGuid().ToString("N"))).FullName;
            var exportAll = Directory.CreateDirectory(Path.Combine(db.Folder, Guid.NewGuid().ToString("N"))).FullName;
            using (var c = Open(projectID))
            {
                var kind = c.AddDrawingKind("Architecture", "AR");
                var phase = c.AddDesignPhase("Execution", "E");
                var drawing = c.AddDrawing();
                drawing.DrawingKind = kind;
                // The first version has no design phase; the second, current one gets one below.
                c.AddDrawingFile(c.AddDrawingVersion(drawing), NewFile("old.pdf", "old"));
                Save(c);
                var current = c.AddDrawingVersion(drawing);
                current.DesignPhase = phase;
                c.AddDrawingFile(current, NewFile("new.pdf", "new"));
                Save(c);

                // With false only current versions go out, into a folder per kind and below that
                // one per phase.
                c.ExportAllDrawings(export, false);
                Assert.Equal("new", File.ReadAllText(Path.Combine(export, "Architecture", "Execution", "new.pdf")));
                // Only the current file is exported.
                Assert.Single(Directory.GetFiles(export, "*", SearchOption.AllDirectories));

                c.ExportAllDrawings(exportAll, true);
                // The older version has no phase, so it lands straight in the kind folder.
                Assert.Equal("old", File.ReadAllText(Path.Combine(exportAll, "Architecture", "old.pdf")));
                Assert.True(File.Exists(Path.Combine(exportAll, "Architecture", "Execution", "new.pdf")));
                // exported again: a counter before the extension
                c.ExportAllDrawings(export, false);
                // The file already exists, so the second export writes "new (2).pdf" beside
                // "new.pdf".
                Assert.Equal("new", File.ReadAllText(Path.Combine(export, "Architecture", "Execution", "new (2).pdf")));
                // Checked here because the next export is expected to add exactly one error.
                Assert.Empty(errors);

                c.ExportAllDrawings(Path.Combine(export, "missing"), false);
                // A missing target folder is reported through DataError as
                // DirectoryNotFoundException, not thrown.
                Assert.IsType<DirectoryNotFoundException>(errors.Single());
            }
        }
    }
}
