/*
 * Exercises QCController against the shared core test database, and QCServerHelper against a
 * catalogue server that LocalHosts runs locally. The first test builds two trades, a phase, a list
 * with one item and a template made from that item. It then derives a list from templates and a
 * second by copying, turns the failed items into deficiencies, and reads the stored deficiencies
 * back through a fresh context. The second test shows a refused login, then fetches trades, phases
 * and items from the catalogue and builds lists from them twice. Each test deletes its lists and
 * asserts that the controller reported no errors.
 */
using System;
using System.Linq;
using TALDAREN.Controllers;
using TALDAREN.Controllers.QC;
using TALDAREN.Model;
using TALDAREN.Tests.DailyReports;
using TALDAREN.Tests.TALDARENControllers;
using Xunit;

namespace TALDAREN.Tests.QC
{
    /// <summary>
    /// Tests in the "Core" collection share one CoreDatabase fixture and do not run in parallel
    /// with each other, so data one leaves behind is visible to the next.
    /// </summary>
    [Collection("Core")]
    public class QCControllerTests
    {
        private readonly CoreDatabase db;

        /// <summary>
        /// xUnit passes in the collection's single CoreDatabase instance.
        /// </summary>
        public QCControllerTests(CoreDatabase db) => this.db = db;

        [Fact]
        public void ListsFromTemplatesCopiedAndFailedItemsTurnedIntoDeficiencies()
        {
            var site = new Site(db, "School");
            // The controller works on the project the Site helper gives, as the user
            // Site.UserName.
            using (var c = new QCController(db.Manager, site.ProjectID, Site.UserName))
            {
                // The collected errors are asserted empty at the end of the block, so an error
                // reported without an exception still fails the test.
                var errors = Site.Errors(c);
                Assert.True(c.CanEdit() && c.CanPrint());
                var masonry = c.AddQCTrade("Masonry");
                // Orders are set against the order of adding: Earthworks is added second but gets
                // 1, so it must be listed first.
                masonry.Order = 2;
                c.AddQCTrade("Earthworks").Order = 1;
                var before = c.AddQCPhase("Before work");
                var first = c.AddQCList(before, masonry);
                var item = c.AddQCItem(first);
                item.Check = "Mortar joints full";
                var template = c.AddQCTemplate(item);
                template.Sort = 1;
                Assert.True(c.SaveChanges());
                // Catalogue trades carry their catalogue identifier as GUID, so filtering on a
                // null GUID compares only locally created trades.
                Assert.Equal(new[] { "Earthworks", "Masonry" }, c.GetQCTrades().Where(x => x.GUID == null).Select(x => x.NameDE));
                // A template made from an item waits for approval, and records the submitting user
                // and the item's trade.
                Assert.Equal(new object[] { true, "Sam Site", "Masonry" }, new object[] { template.ApprovalPending, template.SubmittedBy, template.QCTrade.NameDE });

                // A list from templates: their checks, in their order, counted as used.
                var fromTemplates = c.AddQCList(c.GetQCTemplates().Where(x => x.GUID == template.GUID).ToArray());
                // A list built from templates takes trade and phase from them and gets the default
                // NewQCList name. It is checked by the current user and is not a matrix list.
                Assert.True(c.SaveChanges());
                Assert.Equal(new object[] { "Masonry", "Before work", TALDAREN.ResX.TALDAREN.NewQCList, "Sam Site", false },
                    new object[] { fromTemplates.QCTrade.NameDE, fromTemplates.QCPhase.NameDE, fromTemplates.Name, fromTemplates.CheckedBy, fromTemplates.IsMatrix });
                // The list's item keeps the template's GUID, which links it back to the template.
                Assert.Equal(template.GUID, c.GetQCItems(fromTemplates).Single().GUID);
                // Checked counts the uses of the template: one so far, for this list.
                Assert.Equal(1, template.Checked);

                var copy = c.CopyQCList(fromTemplates);
                Assert.True(c.SaveChanges());
                Assert.Equal(new[] { "Mortar joints full" }, c.GetQCItems(copy).Select(x => x.Check));
                // Three lists now exist for this phase and trade: the first, the one from
                // templates, and the copy.
                Assert.Equal(3, c.GetQCLists(before, masonry).Count);

                // Failed checks become deficiencies of one occasion named after the list, numbered in the project.
                var failed = c.GetQCItems(fromTemplates).Concat(c.GetQCItems(copy)).ToList();
                // The location set on each item is carried onto its deficiency, as the fresh
                // context shows later.
                failed.ForEach(x => x.Location = "Stair 2");
                // Items from two lists go in, but the single occasion is named after
                // fromTemplates.
                c.AddToDeficiencies(failed, fromTemplates);
                Assert.True(c.SaveChanges());
                Assert.All(failed, x => Assert.NotNull(x.DeficiencyID));
                // Both items stem from the template, directly or through the copy, so its
                // DeficienciesCreated reaches 2.
                Assert.Equal(2, c.GetQCTemplates().Single(x => x.GUID == template.GUID).DeficienciesCreated);
                // After this repeat call the project's stored deficiencies are still only numbers
                // 1 and 2.
                c.AddToDeficiencies(failed, fromTemplates);

                // Deleting the lists (their items' GUIDs name catalogue entries, which ConfigController's file clean-up
                // would take for missing files in the shared test database).
                c.GetQCLists().ForEach(c.DeleteQCList);
                Assert.True(c.SaveChanges());
                // Deleting the lists removes their items with them.
                Assert.Empty(c.GetQCItems());
                Assert.Empty(errors);
            }
            // A fresh context reads what was stored, not the controller's tracked entities.
            using (var context = db.NewContext())
            {
                var deficiencies = context.Deficiencies.Where(x => x.ProjectID == site.ProjectID).OrderBy(x => x.Number).ToList();
                // Numbers are counted within the project, so this project's two deficiencies are 1
                // and 2.
                Assert.Equal(new int?[] { 1, 2 }, deficiencies.Select(x => x.Number));
                // The description is the CheckFailed text, a colon, a line break and the item's
                // check.
                Assert.All(deficiencies, x => Assert.Equal(TALDAREN.ResX.TALDAREN.CheckFailed + ":" + Environment.NewLine + "Mortar joints full", x.Description));
                Assert.Equal("Stair 2", deficiencies[1].Location);
                Assert.Equal(TALDAREN.ResX.TALDAREN.NewQCList, context.DeficiencyOccasions.Single(x => x.ProjectID == site.ProjectID).Name);
            }
        }

        /// <summary>
        /// Checks the catalogue client's login, its queries, and how catalogue items become a local
        /// list.
        /// </summary>
        [Fact]
        public void ListsFromTheQCCatalogueServer()
        {
            var site = new Site(db, "Bridge pier");
            // The controller is disposed first and the hosts last, so the server outlives every
            // call.
            using (var hosts = new LocalHosts())
            using (var c = new QCController(db.Manager, site.ProjectID, Site.UserName))
            {
                var errors = Site.Errors(c);
                var server = "http://127.0.0.1:" + hosts.QCServerPort + "/";
                var refused = new QCServerHelper { Server = server };
                string message = null;
                // RequestPassword asks for credentials, and the handler answers with a user and
                // password tuple in e.Item.
                refused.RequestPassword += (s, e) => e.Item = Tuple.Create(LocalHosts.QCUser, "wrong");
                refused.Error += (s, e) => message = e.Message;
                // A refused login makes GetTrades return null and raise Error instead of throwing,
                // and leaves no valid token.
                Assert.Null(refused.GetTrades());
                Assert.Contains("incorrect", message);
                Assert.False(refused.HasValidToken);

                var helper = new QCServerHelper { Server = server };
                helper.RequestPassword += (s, e) => e.Item = Tuple.Create(LocalHosts.QCUser, LocalHosts.QCPassword);
                // The first call asks for the password and obtains a token that the helper keeps
                // for the calls that follow.
                var trades = helper.GetTrades();
                Assert.Equal(new[] { "Brickwork", "Concrete works" }, trades.Select(x => x.Name));
                Assert.True(helper.HasValidToken);
                var concrete = trades[1];
                var phase = helper.GetPhases().Single(x => x.Name == "Before work");
                Assert.Equal("Concrete works", helper.GetTrade(concrete.ID).Name);
                Assert.Equal(phase.Order, helper.GetPhase(phase.ID).Order);

                var items = helper.GetQCItems(concrete.ID, phase.ID);
                Assert.Equal(new[] { "Concrete cover checked", "Formwork clean and oiled" }, items.Select(x => x.Check));
                Assert.Equal(items[0].AcceptanceCriteria, helper.GetQCItem(items[0].ID).AcceptanceCriteria);
                // A null phase returns the trade's items of all phases, which are more than those
                // of one phase.
                Assert.True(helper.GetQCItems(concrete.ID, null).Count > items.Count);

                // The catalogue's trade and phase are taken over once, by their identifiers.
                var list = c.AddQCList(items.ToArray());
                Assert.True(c.SaveChanges());
                Assert.Equal(new object[] { "Concrete works", concrete.ID, "Before work", phase.ID },
                    new object[] { list.QCTrade.NameDE, list.QCTrade.GUID, list.QCPhase.NameDE, list.QCPhase.GUID });
                Assert.Equal(new[] { "Formwork", "Reinforcement" }, c.GetCategories());
                // Each item keeps its catalogue identifier as GUID. Both sides are sorted because
                // order is not part of the check.
                Assert.Equal(items.Select(x => (Guid?)x.ID).OrderBy(x => x), c.GetQCItems(list).Select(x => x.GUID).OrderBy(x => x));
                var again = c.AddQCList(items.ToArray());
                Assert.True(c.SaveChanges());
                // The second list finds the existing trade by its GUID instead of adding another
                // one.
                Assert.Equal(list.QCTrade.ID, again.QCTrade.ID);
                Assert.Single(c.GetQCTrades(), x => x.GUID == concrete.ID);
                c.GetQCLists().ForEach(c.DeleteQCList);
                Assert.True(c.SaveChanges());
                Assert.Empty(errors);
            }
        }
    }
}
