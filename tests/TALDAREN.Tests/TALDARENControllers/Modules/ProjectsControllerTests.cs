/*
 * Tests the projects controller in the shared database. The first test builds a project with a
 * contract, a WBS item, attachments, a modification, a currency, a warranty, points of contact,
 * and companies and employees. It saves the project and reads it back in a new controller, then
 * copies it. Next it checks edit rights for two added users, one with no roles and one holding the
 * projects edit right. Last, it deletes the copy, which stays in the database marked as deleted.
 * The second test builds performance months one after another and checks how each month is seeded
 * from the one before, the trend figures and an acknowledgment request.
 */
using System;
using System.IO;
using System.Linq;
using TALDAREN.Controllers.Projects;
using TALDAREN.Model;
using Xunit;

namespace TALDAREN.Tests.TALDARENControllers.Modules
{
    [Collection("Modules")]
    public class ProjectsControllerTests
    {
        private readonly CoreDatabase db;

        public ProjectsControllerTests(CoreDatabase db) => this.db = db;

        [Fact]
        public void Project_WithContractsPartiesAndLists_IsCopiedAndSoftDeleted()
        {
            int employeeID = Modules.AdminEmployee(db);
            int companyID, workerID;
            using (var context = db.NewContext())
            {
                // The company gets a category, which the project company must share later.
                var company = context.Companies.Add(new Company { Name = "Steel GmbH", Category = new CompanyCategory { Order = 1 } });
                var worker = context.Employees.Add(new Employee { FirstName = "Carl", LastName = "Crane", Company = company });
                context.SaveChanges();
                companyID = company.ID;
                workerID = worker.ID;
            }
            string file = Path.Combine(db.Folder, "contract.txt");
            File.WriteAllText(file, "signed");

            int projectID;
            using (var pc = new ProjectsController(db.Manager, TALDARENInitializer.AdminUserName))
            {
                var project = pc.AddProject();
                // A new project starts with the number "0000" and the WBS name from the resource
                // strings.
                Assert.Equal("0000", project.ProjectNumber);
                Assert.Equal(TALDAREN.ResX.TALDAREN.ProjectStructure, project.WBSName);
                project.Name = "Tunnel";
                project.Contract = pc.AddContract();
                project.Contract.Name = "Main contract";
                project.Contract.Number = "C-1";
                project.WBSItems.Add(new WBSItem { Name = "Portal" });
                Assert.NotNull(pc.AddAttachment(project, file));
                // AddModification returns the new modification, which takes an attachment of its
                // own.
                Assert.NotNull(pc.AddAttachment(pc.AddModification(project), file));
                pc.AddProjectCurrency(project).Factor = 1.25;
                pc.AddWarranty(project);
                var company = pc.GetCompany(companyID);
                var worker = pc.GetEmployee(workerID);
                pc.AddContractingPOC(project, worker).Description = "Contracts";
                pc.AddTechnicalPOC(project, company).Description = "Site";
                var projectCompany = pc.AddCompanyToProject(company, project);
                // The project company points at the company's own category object, not at a copy.
                Assert.Same(company.Category, projectCompany.Category);
                pc.AddEmployeeToProject(worker, project);
                Modules.Save(pc);
                projectID = project.ID;
            }

            int copyID;
            using (var pc = new ProjectsController(db.Manager, TALDARENInitializer.AdminUserName))
            {
                var project = pc.GetProject(projectID);
                var company = pc.GetCompany(companyID);
                Assert.Contains(pc.GetContracts(), x => x.Number == "C-1");
                var modification = pc.GetModifications(project).Single();
                Assert.Equal("contract.txt", pc.GetAttachments(modification).Single().FileName);
                Assert.Equal(1.25, pc.GetProjectCurrencies(project).Single().Factor);
                Assert.Single(pc.GetWarranties(project));
                // A null project gives an empty list, not an exception.
                Assert.Empty(pc.GetWarranties(null));
                var contracting = pc.GetContractingPOCs(project).Single();
                // A contracting contact made from an employee also records that employee's
                // company.
                Assert.Equal(new[] { workerID, companyID }, new[] { contracting.Employee.ID, contracting.Company.ID });
                Assert.Equal(companyID, pc.GetTechnicalPOCs(project).Single().Company.ID);
                Assert.Equal(new int?[] { companyID }, pc.GetProjectCompanies(project).Select(x => x.CompanyID));
                // GetProjectEmployees filters the project's employees by company; the worker
                // belongs to this company.
                Assert.Equal(new[] { workerID }, pc.GetProjectEmployees(company, project).Select(x => x.Employee.ID));
                Assert.Equal(new[] { workerID }, pc.GetEmployees(company).Select(x => x.ID));
                pc.AddExecutingCompany(company, project);
                Modules.Save(pc);
                // The executing company is read back after the save.
                Assert.Equal(new[] { companyID }, pc.GetExecutingCompanies(project).Select(x => x.ID));

                var copy = pc.CopyProject(project);
                Modules.Save(pc);
                copyID = copy.ID;
                // The suffix is built from the resource string Copy, so the check holds in any
                // resource culture.
                Assert.Equal("Tunnel (" + TALDAREN.ResX.TALDAREN.Copy + ")", copy.Name);
                Assert.Equal("Main contract", copy.Contract.Name);
                Assert.Equal(new[] { "Portal" }, copy.WBSItems.Select(x => x.Name));
                Assert.Equal(1.25, copy.Currencies.Single().Factor);
                Assert.Equal("Contracts", copy.ContractingPointsOfContact.Single().Description);
                Assert.Equal("Site", copy.TechnicalPointsOfContact.Single().Description);
                // The attachment's file is copied, not shared.
                Assert.NotEqual(project.Attachments.Single().GUID, copy.Attachments.Single().GUID);
            }

            // A project without a region is edited with a projects edit right, not without one.
            using (var context = db.NewContext())
            {
                // "onlooker" has no roles; "editor" gets a role holding the ProjectsEdit special
                // right, looked up by the enum's name.
                context.Users.Add(new User { UserName = "onlooker" });
                var editor = context.Users.Add(new User { UserName = "editor" });
                var right = Rights.ProjectsEdit.ToString();
                editor.GeneralRoles.Add(new Role { Name = "Project editors", Rights = { context.SpecialRights.Single(x => x.Name == right) } });
                // The admin's current project is set to the copy, so GetMyProject can return it
                // and deleting the copy must clear it.
                context.Users.Single(x => x.UserName == TALDARENInitializer.AdminUserName).ProjectID = copyID;
                context.SaveChanges();
            }
            using (var pc = new ProjectsController(db.Manager, "onlooker"))
                Assert.False(pc.CanEditItem(projectID));
            using (var pc = new ProjectsController(db.Manager, "editor"))
                Assert.True(pc.CanEditItem(projectID));
            using (var pc = new ProjectsController(db.Manager, TALDARENInitializer.AdminUserName))
            {
                Assert.Equal(copyID, pc.GetMyProject().ID);
                // The deletion takes a reason, which is stored in ReasonDeleted.
                pc.DeleteProject(pc.GetProject(copyID), "Duplicate");
                Modules.Save(pc);
            }
            using (var context = db.NewContext())
            {
                // Find still returns the copy, so the row stays in the database and is only marked
                // as deleted.
                var copy = context.Projects.Find(copyID);
                Assert.True(copy.Deleted);
                // UserDeleted holds the employee's name, "Administrator", not the user name.
                Assert.Equal(new[] { "Duplicate", "Administrator" }, new[] { copy.ReasonDeleted, copy.UserDeleted });
                Assert.NotNull(copy.DateDeleted);
                // Deleting the project cleared the admin's ProjectID, which pointed at it.
                Assert.Null(context.Users.Single(x => x.UserName == TALDARENInitializer.AdminUserName).ProjectID);
            }
        }

        [Fact]
        public void PerformanceMonth_SeededFromThePreviousMonth_TrendAndAcknowledgment()
        {
            int employeeID = Modules.AdminEmployee(db);
            int projectID;
            using (var context = db.NewContext())
            {
                // The project has an amount of 1000 and the admin's employee as manager, which the
                // percentages and GetMyPerformances below depend on.
                var project = context.Projects.Add(new Project { Name = "Dam", Amount = 1000m, ProjectManagerID = employeeID, CostAccount = "D-1" });
                context.SaveChanges();
                projectID = project.ID;
            }

            int februaryID;
            using (var pc = new ProjectsController(db.Manager, TALDARENInitializer.AdminUserName))
            {
                // The first month takes every live project.
                var january = pc.AddPerformanceMonth(2023, 1);
                var first = january.Performance.Single(x => x.ProjectID == projectID);
                // The row copies the project's name and cost account and the manager's name, and
                // starts at 0 percent.
                Assert.Equal(new object[] { "Dam", "D-1", "Administrator", 0d }, new object[] { first.ProjectName, first.CostAccount, first.ProjectManager, first.PercentComplete });
                first.PercentComplete = 40;
                Modules.Save(pc);

                using (var context = db.NewContext())
                {
                    // "Weir" is added after January exists and is marked IsNew, which is how it
                    // enters February.
                    context.Projects.Add(new Project { Name = "Weir", IsNew = true });
                    context.SaveChanges();
                }

                // The next month starts from the previous one's percentage and performance, and takes the new projects.
                var february = pc.AddPerformanceMonth(2023, 2);
                var second = february.Performance.Single(x => x.ProjectID == projectID);
                Assert.Equal(40, second.PercentComplete);
                // LastPerformance is 40 percent of the amount: 0.40 × 1000 = 400.
                Assert.Equal(400m, second.LastPerformance);
                Assert.Contains(february.Performance, x => x.ProjectName == "Weir");
                second.PercentComplete = 70;
                Modules.Save(pc);
                februaryID = february.ID;
                // Asking again for a month that exists returns the same month object.
                Assert.Same(february, pc.AddPerformanceMonth(2023, 2));

                pc.GetProject(projectID).Name = "Dam (east)";
                // UpdatePerformance copies the project's current name into the row.
                pc.UpdatePerformance(second);
                Assert.Equal("Dam (east)", second.ProjectName);
                // Cumulative performance is percent × amount: 40% → 400 and 70% → 700. The current
                // series is each month's increase: 400, then 700 − 400 = 300.
                Assert.Equal(new[] { 400m, 700m }, pc.GetTrendAnalysisPerformance(second).Values);
                Assert.Equal(new[] { 400m, 300m }, pc.GetTrendAnalysisCurrentPerformance(second).Values);
                // The trend keys are the first day of each month.
                Assert.Equal(new[] { new DateTime(2023, 1, 1), new DateTime(2023, 2, 1) }, pc.GetTrendAnalysisPerformance(second).Keys);

                Assert.Equal(februaryID, pc.GetLastPerformanceMonth().ID);
                // One row comes back here, the project whose manager is the admin's employee.
                Assert.Equal(new[] { projectID }, pc.GetMyPerformances().Select(x => x.ProjectID.Value));
                Assert.True(pc.CanEditAcknowledgment());
                // The project has one row in January and one in February.
                Assert.Equal(2, pc.GetPerformances(projectID).Count);

                // The request leaves every February row unverified and creates a to-do for it.
                pc.RequestAcknowledgment(new DateTime(2023, 3, 5), "Please confirm February", false);
                Assert.All(pc.GetPerformances(february), x => Assert.False(x.Verified));
            }

            using (var context = db.NewContext())
            {
                // The to-do is found by the module "ProjectPerformance" and the month's ID as its
                // source.
                var todo = context.TodoItems.Single(x => x.Module == "ProjectPerformance" && x.ItemSourceID == februaryID);
                Assert.Equal(new int?[] { employeeID, employeeID }, new[] { todo.ResponsibleID, todo.CreatorID });
                Assert.Equal("Please confirm February", todo.Description);
                Assert.True(todo.Reminder);
            }
        }
    }
}
