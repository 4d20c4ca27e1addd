/*
 * Tests the acquisition controller against the shared database. Building types, a company and a
 * contract are seeded through a plain context. One controller then builds an opportunity with its
 * lists, saves it, makes a to-do from an activity and copies the opportunity. A fresh context
 * checks the stored to-do. A second controller reads the copy back and turns the original into a
 * project. Only IDs pass between the blocks, because each controller and context is disposed at
 * the end of its block.
 */
using System;
using System.IO;
using System.Linq;
using TALDAREN.Controllers.Acquisition;
using TALDAREN.Model;
using Xunit;

namespace TALDAREN.Tests.TALDARENControllers.Modules
{
    /// <summary>
    /// Joining the "Modules" collection gives this class the same CoreDatabase fixture as the other
    /// module tests, and xUnit runs tests in one collection one after another, not in parallel.
    /// </summary>
    [Collection("Modules")]
    public class AcquisitionControllerTests
    {
        private readonly CoreDatabase db;

        public AcquisitionControllerTests(CoreDatabase db) => this.db = db;

        [Fact]
        public void Opportunity_CopiedWithItsLists_ActivityTodo_AndMovedToAProject()
        {
            int employee = Modules.AdminEmployee(db);
            int company;
            using (var context = db.NewContext())
            {
                // Order 2 is added before Order 1, so the later check that the types come back as
                // 1, 2 shows GetBuildingTypes sorts by Order rather than by insertion.
                context.BuildingTypes.Add(new BuildingType { Order = 2 });
                context.BuildingTypes.Add(new BuildingType { Order = 1 });
                context.Companies.Add(new Company { Name = "Client Ltd" });
                context.Contracts.Add(new Contract { Name = "Frame 7", Number = "F7" });
                context.SaveChanges();
                // The ID is read after SaveChanges, when the database has assigned it.
                company = context.Companies.Single(x => x.Name == "Client Ltd").ID;
            }
            // The file lives in the fixture's folder, and its name is what the moved project's
            // attachment must carry at the end.
            string file = Path.Combine(db.Folder, "tender.txt");
            File.WriteAllText(file, "tender documents");

            int id, copyID, activityID;
            using (var controller = new AcquisitionController(db.Manager, TALDARENInitializer.AdminUserName))
            {
                var opportunity = controller.AddOpportunity();
                Assert.Equal((int)OpportunityStatuses.Identified, opportunity.Status.ID);
                // The admin user's employee becomes the identifier, so the controller resolves the
                // user name it was given to that user's employee.
                Assert.Equal(employee, opportunity.IdentifiedByID);
                opportunity.Name = "Ring road";
                opportunity.AwardedAmount = 1250000m;
                var types = controller.GetBuildingTypes();
                Assert.Equal(new[] { 1, 2 }, types.Select(x => x.Order));
                // types[1] is the type with Order 2, which is why the copy later lists just { 2 }.
                AcquisitionController.AddBuildingType(opportunity, types[1]);
                var result = AcquisitionController.AddSubmissionResult(opportunity);
                result.Company = "Rival AG";
                result.Amount = 1300000;
                // The employee passed here becomes the to-do's ResponsibleID.
                var activity = controller.AddOpportunityActivity(opportunity, controller.GetEmployee(employee));
                activity.Description = "Site visit";
                activity.Location = "North gate";
                activity.Time = "10:00";
                activity.Date = new DateTime(2024, 3, 4);
                controller.AddContractingPOC(opportunity, controller.GetCompany(company), controller.GetEmployee(employee)).Description = "Buyer";
                Assert.NotNull(controller.AddAttachment(opportunity, file));
                // Saving gives the opportunity and the activity their database IDs, which the
                // to-do's ProjectID and ItemSourceID are compared with.
                Modules.Save(controller);
                id = opportunity.ID;
                activityID = activity.ID;

                // The to-do made from the activity is made once.
                Assert.Equal(1, controller.CreateTodoItem(activity));
                Modules.Save(controller);
                Assert.Equal(0, controller.CreateTodoItem(activity));
                Assert.True(activity.TodoItemCreated);

                // The copy is made after the save, and its name gains the " (Copy)" suffix checked
                // later.
                var copy = controller.CopyOpportunity(opportunity);
                Modules.Save(controller);
                copyID = copy.ID;
            }

            using (var context = db.NewContext())
            {
                // The to-do is found by module name plus the activity's ID as its source.
                var todo = context.TodoItems.Single(x => x.Module == "Acquisition" && x.ItemSourceID == activityID);
                Assert.Equal(id, todo.ProjectID);
                Assert.Equal("Ring road", todo.ProjectName);
                Assert.Equal(employee, todo.ResponsibleID);
                // Comments join location and time as "Location (Time)": "North gate" and "10:00"
                // give "North gate (10:00)".
                Assert.Equal("North gate (10:00)", todo.Comments);
                Assert.Equal(new DateTime(2024, 3, 4), todo.DueDate);
            }

            using (var controller = new AcquisitionController(db.Manager, TALDARENInitializer.AdminUserName))
            {
                Assert.Contains(controller.GetOpportunities(), x => x.ID == id);
                Assert.True(controller.CanEditItem(id));
                // -1 names no item, so editing it is refused.
                Assert.False(controller.CanEditItem(-1));
                var copy = controller.GetOpportunity(copyID);
                Assert.Equal("Ring road (Copy)", copy.Name);
                Assert.Equal(new[] { 2 }, controller.GetBuildingTypes(copy).Select(x => x.Order));
                Assert.Equal("Rival AG", controller.GetSubmissionResults(copy).Single().Company);
                Assert.Equal("Site visit", controller.GetOpportunityActivities(copy).Single().Description);
                Assert.Equal("Buyer", controller.GetContractingPOCs(copy).Single().Description);
                var copiedFile = controller.GetAttachments(copy).Single();
                // The copy's attachment has a GUID of its own, so the two opportunities do not
                // share one stored file.
                Assert.NotEqual(controller.GetAttachments(controller.GetOpportunity(id)).Single().GUID, copiedFile.GUID);

                var opportunity = controller.GetOpportunity(id);
                // The assertions below show that "CA-9" becomes the cost account and "P-100" the
                // project number.
                var project = controller.MoveOpportunityToProject(opportunity, "CA-9", "P-100", "S-1", controller.GetContracts().Single());
                Modules.Save(controller);
                Assert.True(opportunity.Converted);
                Assert.Equal(new[] { "Ring road", "P-100", "CA-9", "Frame 7" }, new[] { project.Name, project.ProjectNumber, project.CostAccount, project.Contract.Name });
                // The project amount is taken from the opportunity's AwardedAmount, 1250000.
                Assert.Equal(1250000m, project.Amount);
                Assert.Equal("Buyer", project.ContractingPointsOfContact.Single().Description);
                Assert.Equal("tender.txt", project.Attachments.Single().FileName);
            }
        }
    }
}
