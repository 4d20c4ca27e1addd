/*
 * Drives the concrete controllers against the shared Core database fixture. One test copies a
 * concrete from the central register into a project and checks that its supplier joins the
 * project. The other builds a placement with delivery slips, their components and samples, then
 * shares and unshares a slip between placements. It then deletes the placement and checks the
 * cascade in the database. Each test works through its own Site, and the list from Site.Errors
 * must be empty at the end.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using TALDAREN.Controllers.ConcreteReports;
using TALDAREN.Model;
using TALDAREN.Tests.DailyReports;
using TALDAREN.Tests.TALDARENControllers;
using Xunit;

namespace TALDAREN.Tests.ConcreteReports
{
    /// <summary>
    /// The Core collection hands one CoreDatabase fixture to its test classes through the
    /// constructor and runs their tests one after another.
    /// </summary>
    [Collection("Core")]
    public class ConcreteReportsTests
    {
        private readonly CoreDatabase db;

        public ConcreteReportsTests(CoreDatabase db) => this.db = db;

        [Fact]
        public void RegisterConcreteCopiedIntoProjectWithItsSupplier()
        {
            var site = new Site(db, "Silo");
            int registered;
            using (var context = db.NewContext())
            {
                // The registered concrete has no ProjectID. Its supplier carries a category, which
                // the project membership checked at the end must have.
                var supplier = context.Companies.Add(new Company { Name = "Readymix", Category = new CompanyCategory() });
                var concrete = context.Concretes.Add(new Concrete { Company = supplier, Number = "RM-25", StrengthClass = "C25/30", ChlorideClass = "Cl 0,40", MaxGrainSize = 16, TestAge = "28" });
                context.SaveChanges();
                registered = concrete.ID;
            }
            using (var c = new ConcreteRegisterController(site.ProjectID, Site.UserName))
            {
                var errors = Site.Errors(c);
                Assert.True(c.CanEdit());
                Assert.Contains("Readymix", c.GetAllSuppliers().Select(x => x.Name));
                // The copy belongs to the project, keeps its number, strength class and grain
                // size, and is marked as a certified concrete.
                var copy = c.CopyConcreteToProject(registered);
                Assert.True(c.SaveChanges());
                Assert.Equal(new object[] { site.ProjectID, "RM-25", "C25/30", 16, ConcreteSpecification.Certification.ToString() },
                    new object[] { copy.ProjectID, copy.Number, copy.StrengthClass, copy.MaxGrainSize, copy.ConcreteSpecification });
                Assert.Equal(new[] { copy.ID }, c.GetConcretes().Select(x => x.ID));
                // The supplier joins the project once, as supplier in its category.
                c.CopyConcreteToProject(registered);
                Assert.True(c.SaveChanges());
                Assert.Equal(2, c.GetConcretes().Count);
                Assert.Empty(errors);
            }
            using (var context = db.NewContext())
            {
                var member = context.ProjectCompanies.Single(x => x.ProjectID == site.ProjectID && x.Company.Name == "Readymix");
                // The responsibility is the localized Supplier resource string.
                Assert.Equal(TALDAREN.ResX.TALDAREN.Supplier, member.Responsibility);
                Assert.NotNull(member.Category);
            }
        }

        [Fact]
        public void PlacementsWithDeliverySlipsComponentsAndTests()
        {
            var site = new Site(db, "Tower");
            var day = new DateTime(2024, 4, 10);
            using (var c = new ConcreteReportsController(db.Manager, site.ProjectID, Site.UserName))
            {
                var errors = Site.Errors(c);
                Assert.True(c.CanEdit() && c.CanPrint());
                int concreteID;
                using (var context = db.NewContext())
                {
                    // A project concrete with every field a slip takes over. Its ChlorideClass is
                    // written in lower case with a decimal comma.
                    var concrete = context.Concretes.Add(new Concrete
                    {
                        ProjectID = site.ProjectID, CompanyID = site.CompanyID, Number = "T-30", ConcreteKind = "C30/37", ConsistencyClass = "F3",
                        ChlorideClass = "cl 0,20", MaxGrainSize = 16, TestAge = "28", CementKind = "CEM II/A-LL 42,5 R", Additives = "Fly ash",
                    });
                    context.SaveChanges();
                    concreteID = concrete.ID;
                }

                // The placement keeps a time of day, but the slip's DeliveryDate checked below is
                // the day alone.
                var placement = c.AddConcretePlacement(day.AddHours(7));
                placement.ConstructionElement = "Core wall";
                placement.Concrete = c.GetConcrete("T-30");
                var slip = c.AddDeliverySlip(placement);
                slip.DeliverySlipQuantity = 8;
                Assert.True(c.SaveChanges());

                // A slip takes over the placement's concrete: classes, chloride limit, supplier and one entry per component.
                slip = c.GetDeliverySlips(placement).Single();
                Assert.Equal(new object[] { "T-30", "C30/37", "F3", "16", "28", day, ConcreteSpecification.Specification.ToString(), site.CompanyID },
                    new object[] { slip.ConcreteType, slip.PressureStrengthClass, slip.TargetConsistencyClass, slip.NominalMaximumGrainSize, slip.TestAge, slip.DeliveryDate, slip.ConcreteSpecification, slip.Supplier.ID });
                // The chloride limit is parsed from the class text, so cl 0,20 gives 0.20.
                Assert.Equal(0.20, slip.ChlorideContent);
                Assert.Equal("CEM II/A-LL 42,5 R", c.GetCements(slip).Single().Description);
                Assert.Equal("Fly ash", c.GetAdditives(slip).Single().Description);
                // The concrete names no admixture or aggregate, yet the slip still gets one entry
                // for each.
                Assert.Single(c.GetAdmixtures(slip));
                Assert.Single(c.GetAggregates(slip));
                c.AddWater(slip).Description = "Tap water";
                Assert.True(c.SaveChanges());
                Assert.Single(c.GetWaters(slip));

                // Fast entry of several slips.
                var entries = new ObservableCollection<DeliverySlipFastEntry>
                {
                    new DeliverySlipFastEntry { Date = day, SlipNumber = "1002", Quantity = 7.5, ConcreteTemperature = 18, ConcreteTypeID = concreteID, From = day.AddHours(8), To = day.AddHours(8.5) },
                    new DeliverySlipFastEntry { Date = day, SlipNumber = "1003", Quantity = 6, ConcreteTemperature = 19 },
                };
                // Entries are added in order. The first names a concrete by ID and takes its
                // chloride limit; the second names none.
                var added = c.AddDeliverySlips(entries, placement);
                Assert.True(c.SaveChanges());
                Assert.Equal(new[] { "1002", "1003" }, added.Select(x => x.SlipNumber));
                Assert.Equal(new double?[] { 18, 19 }, added.Select(x => x.ConcreteTemperature));
                Assert.Equal(0.20, added[0].ChlorideContent);
                // The two fast entries plus the first slip make three.
                Assert.Equal(3, c.GetDeliverySlips().Count);

                var test = c.AddTest(placement, slip);
                test.SampleTaken = day.AddHours(9);
                Assert.True(c.SaveChanges());
                Assert.Equal(test.ID, c.GetTests(placement).Single().ID);
                // Tests are found either by placement or by delivery slip.
                Assert.Equal(test.ID, c.GetTests(deliverySlip: slip).Single().ID);
                Assert.Single(c.GetTests());

                // A slip shared by two placements: taking it from one gives the other the whole quantity.
                var second = c.AddConcretePlacement(day);
                second.ConstructionElement = "Slab";
                var share = c.AssignDeliverySlipToPlacement(second, slip);
                // Shares are fractions of the slip's quantity: 0.25 for the new placement and 0.75
                // for the first.
                share.Percent = 0.25;
                c.GetDeliverySlips(placement).Single(x => x.ID == slip.ID).Placements.Single(x => x.Placement == placement).Percent = 0.75;
                Assert.True(c.SaveChanges());
                Assert.Equal(new[] { "Core wall", "Slab" }, c.GetConstructionElements());
                c.RemoveDeliverySlipFromPlacement(second, slip);
                Assert.True(c.SaveChanges());
                // After the removal, the remaining placement gets the whole slip, so 0.75 becomes
                // 1.0, compared to six decimals.
                Assert.Equal(1.0, c.GetDeliverySlip(slip.ID).Placements.Single().Percent, 6);

                // Deleting a placement deletes its own slips with their components, and its tests.
                c.DeleteConcretePlacement(placement);
                Assert.True(c.SaveChanges());
                Assert.Empty(c.GetDeliverySlips());
                Assert.Empty(c.GetTests());
                Assert.Equal(new[] { second.ID }, c.GetConcretePlacements().Select(x => x.ID));
                Assert.Empty(errors);
            }
            // Afterwards the database holds no cement without its slip and no water at all.
            using (var context = db.NewContext())
                Assert.False(context.ConcreteCements.Any(x => x.DeliverySlip == null) || context.ConcreteWaters.Any());
        }
    }
}
