/*
 * Tests AddressesController against the shared core database, acting as a freshly added user who
 * holds the administrator role. The tests cover companies: soft delete with a reason, similar-name
 * search and merging. They also cover departments, and company and employee certificates with
 * attachments stored through the file manager. Further tests move employees between companies by
 * each EmployeeMovingStrategy, assign them to projects, and check the vCard that VCardHelper's
 * private CreateVCard fills, reached through reflection. Companies get unique names, and some
 * results are read back through a fresh context.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using BELVOVEX.Tools.Data;
using TALDAREN.Controllers.Addresses;
using TALDAREN.Controllers.Files;
using TALDAREN.Model;
using Xunit;
using Texts = TALDAREN.ResX.TALDAREN;

namespace TALDAREN.Tests.TALDARENControllers
{
    /// <summary>
    /// Shares the "Core" collection's database with the other core tests, and does not run in
    /// parallel with them.
    /// </summary>
    [Collection("Core")]
    public class AddressesControllerTests
    {
        private readonly CoreDatabase db;
        /// <summary>
        /// xUnit creates a new instance for each test, so each test adds its own user under this
        /// random suffix.
        /// </summary>
        private readonly string clerk = "clerk" + Guid.NewGuid().ToString("N").Substring(0, 6);

        /// <summary>
        /// The tests work as a user holding the administrator's role whose employee is Clara Clerk.
        /// </summary>
        public AddressesControllerTests(CoreDatabase db)
        {
            this.db = db;
            using (var context = db.NewContext())
            {
                // The user's employee name is what delete operations record as UserDeleted.
                var user = context.Users.Add(new User { UserName = clerk, Employee = new Employee { FirstName = "Clara", LastName = "Clerk" } });
                // The role comes from the database seeding and is found by its name.
                user.GeneralRoles.Add(context.Roles.Single(x => x.Name == TALDARENInitializer.AdminRoleName));
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Writes the text to a uniquely named file in the database folder and returns its path as
        /// an attachment source.
        /// </summary>
        private string Document(string text)
        {
            var file = Path.Combine(db.Folder, Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllText(file, text);
            return file;
        }

        [Fact]
        public void Companies_AddDeleteWithReasonSimilarNamesAndMerge()
        {
            // The IDs are kept so the entities can be found again in a fresh context after the
            // controller is disposed.
            int keptID, mergedID, activeID, deletedID, closedID, staffID;
            using (var addresses = new AddressesController(db.Manager, clerk))
            {
                Assert.True(addresses.CanEdit() && addresses.CanEditEmployeeData());
                var kept = addresses.AddCompany();
                kept.Name = "Quaxelbau Meier";
                // Both companies get a phone, so the merge must show which one wins.
                kept.Phone = "1";
                var merged = addresses.AddCompany();
                merged.Name = "Quaxelbau Meyer";
                merged.Phone = "2";
                // Only the merged company has a street, so the merge must show whether empty
                // fields are filled from it.
                merged.Street = "Main Street 1";
                var active = addresses.AddEmployee(merged);
                active.LastName = "Active";
                var deleted = addresses.AddEmployee(merged);
                deleted.LastName = "Gone";
                // A deleted employee shows that the merge does not move deleted staff.
                deleted.Deleted = true;
                addresses.AddDepartment(merged, "Office");
                addresses.AddAttachment(merged, Document("contract"));
                addresses.AddCertificate(merged, null);
                var closed = addresses.AddCompany();
                closed.Name = "Closed " + Guid.NewGuid();
                var staff = addresses.AddEmployee(closed);
                staff.LastName = "Staff";
                Assert.True(addresses.SaveChanges());
                keptID = kept.ID;
                mergedID = merged.ID;
                activeID = active.ID;
                deletedID = deleted.ID;
                closedID = closed.ID;
                staffID = staff.ID;

                // "Maier" matches both "Meier" and "Meyer", though neither exactly, and an empty
                // name matches nothing.
                Assert.Equal(new[] { keptID, mergedID }.OrderBy(x => x), addresses.GetSimilarCompanies("Quaxelbau Maier").Select(x => x.ID).OrderBy(x => x));
                Assert.Empty(addresses.GetSimilarCompanies(""));

                // Deleting a company with a reason also marks its employees deleted, as the fresh
                // context shows.
                addresses.DeleteCompany(closed, "bankrupt");
                Assert.True(addresses.SaveChanges());
                Assert.DoesNotContain(addresses.GetCompanies(), x => x.ID == closedID);

                // The merge result is checked through a fresh context, with no SaveChanges call
                // after the merge.
                addresses.MergeCompanies(kept, merged);
            }
            using (var context = db.NewContext())
            {
                var closed = context.Companies.Find(closedID);
                Assert.True(closed.Deleted);
                Assert.Equal("bankrupt", closed.ReasonDeleted);
                Assert.Equal("Clara Clerk", closed.UserDeleted);
                Assert.NotNull(closed.DateDeleted);
                var staff = context.Employees.Find(staffID);
                Assert.True(staff.Deleted);
                // The employee's reason is CompanyWasDeleted formatted with the company and the
                // company's reason.
                Assert.Equal(string.Format(Texts.CompanyWasDeleted, closed, "bankrupt"), staff.ReasonDeleted);

                var kept = context.Companies.Find(keptID);
                // The kept company's own phone stays, its empty street is filled from the merged
                // company, and the department, attachment and certificate move over.
                Assert.Equal("1", kept.Phone);
                Assert.Equal("Main Street 1", kept.Street);
                Assert.Single(kept.Departments);
                Assert.Single(kept.Attachments);
                Assert.Single(kept.Certificates);
                var active = context.Employees.Find(activeID);
                Assert.Equal(keptID, active.CompanyID);
                Assert.False(active.Deleted);
                // The deleted employee stays with the merged company. Only the active one moves.
                Assert.Equal(mergedID, context.Employees.Find(deletedID).CompanyID);
                var merged = context.Companies.Find(mergedID);
                Assert.True(merged.Deleted);
                // The merged company is soft-deleted, with a reason that names the kept company.
                Assert.Equal(string.Format(Texts.CompanyMergedWith, "Quaxelbau Meier"), merged.ReasonDeleted);
            }
        }

        [Fact]
        public void DepartmentsAndCertificates()
        {
            // The file manager is used at the end to show that deleted attachments are gone from
            // storage.
            var files = FileManagerFactory.Instance.FileManager;
            using (var addresses = new AddressesController(db.Manager, clerk))
            {
                var company = addresses.AddCompany();
                company.Name = "Certified " + Guid.NewGuid();
                var employee = addresses.AddEmployee(company);
                employee.LastName = "Worker";
                employee.Department = addresses.AddDepartment(company, "Site");
                var type = new CertificateType { NameDE = "ISO 9001" };
                var certificate = addresses.AddCertificate(company, type);
                var document = addresses.AddAttachment(certificate, Document("iso"));
                var crane = addresses.AddEmployeeCertificate(employee);
                crane.EducationKind = "Crane";
                // Crane expires in 5 days and welding in 60, so with a limit of 10 days only crane
                // counts as overdue.
                crane.ValidUntil = DateTime.Now.AddDays(5);
                var welding = addresses.AddEmployeeCertificate(employee);
                welding.EducationKind = "Welding";
                welding.ValidUntil = DateTime.Now.AddDays(60);
                var licence = addresses.AddAttachment(welding, Document("welding"));
                Assert.True(addresses.SaveChanges());

                Assert.Equal(new[] { "Site" }, addresses.GetDepartments(company).Select(x => x.Name));
                // A null company yields an empty list rather than an exception.
                Assert.Empty(addresses.GetDepartments(null));
                // Attachment content is stored under the database folder's files directory, named
                // by the attachment's GUID.
                Assert.Equal("iso", File.ReadAllText(Path.Combine(db.Folder, "files", document.GUID.ToString())));
                Assert.Equal(new[] { document }, addresses.GetAttachments(addresses.GetCertificates(company).Single()));
                Assert.Equal(new[] { licence }, addresses.GetAttachments(welding));
                Assert.Contains(crane, addresses.GetOverDueCertificates(10));
                Assert.DoesNotContain(welding, addresses.GetOverDueCertificates(10));
                var kinds = addresses.GetEducationKinds();
                // GetEducationKinds returns the kinds already sorted.
                Assert.Equal(kinds.OrderBy(x => x).ToList(), kinds);
                Assert.Contains("Crane", kinds);
                Assert.Contains("Welding", kinds);

                // Deleting the department clears the employee's reference to it. Deleting the
                // certificates removes their attachment files, so Download returns null.
                addresses.DeleteDepartment(employee.Department);
                addresses.DeleteCertificate(certificate);
                addresses.DeleteEmployeeCertificate(welding);
                Assert.True(addresses.SaveChanges());

                Assert.Null(employee.Department);
                Assert.Empty(addresses.GetDepartments(company));
                Assert.Empty(addresses.GetCertificates(company));
                // Only the crane certificate remains.
                Assert.Equal(new[] { crane }, addresses.GetEmployeeCertificates(employee));
                Assert.Null(files.Download(document.GUID.Value));
                Assert.Null(files.Download(licence.GUID.Value));
            }
        }

        [Fact]
        public void Employees_AddMoveByEachStrategyDeleteAndAssignToProjects()
        {
            using (var addresses = new AddressesController(db.Manager, clerk))
            {
                var a = addresses.AddCompany();
                a.Name = "Old " + Guid.NewGuid();
                var b = addresses.AddCompany();
                b.Name = "New " + Guid.NewGuid();
                // Each employee gets its own phone and its own department, so the copy and
                // CreateNew checks can tell which data was carried over.
                Employee Add(string first, string last)
                {
                    var e = addresses.AddEmployee(a);
                    e.FirstName = first;
                    e.LastName = last;
                    e.Phone = "555-" + last;
                    e.Department = addresses.AddDepartment(a, "Dept " + last);
                    return e;
                }
                var anna = Add("Anna", "Alpha");
                var bert = Add("Bert", "Beta");
                var cora = Add("Cora", "Gamma");
                Assert.True(addresses.SaveChanges());
                // With false the list leaves out inactive employees, as the later checks on the
                // old company show.
                Assert.Equal(3, addresses.GetEmployees(a, false).Count);

                // Move: the employee changes company and leaves the department; a second move finds the name there.
                Assert.True(addresses.MoveEmployeeToCompany(anna, b, EmployeeMovingStrategy.Move, false));
                Assert.True(addresses.SaveChanges());
                Assert.Equal(b, anna.Company);
                Assert.Null(anna.Department);
                // A second move fails because the new company already has an employee of that
                // name.
                Assert.False(addresses.MoveEmployeeToCompany(anna, b, EmployeeMovingStrategy.Move, false));

                // Copy: the employee moves, a copy (inactive as asked) stays behind.
                Assert.True(addresses.MoveEmployeeToCompany(bert, b, EmployeeMovingStrategy.Copy, true));
                // CreateNew: a new employee in the new company, the old one becomes inactive.
                Assert.True(addresses.MoveEmployeeToCompany(cora, b, EmployeeMovingStrategy.CreateNew, false));
                Assert.True(addresses.SaveChanges());
                Assert.Equal(b, bert.Company);
                var bertCopy = addresses.GetEmployees(a, true).Single(x => x.LastName == "Beta");
                Assert.True(bertCopy.Inactive);
                Assert.Equal("555-Beta", bertCopy.Phone);
                Assert.Equal(a, cora.Company);
                Assert.True(cora.Inactive);
                Assert.Equal("Dept Gamma", addresses.GetEmployees(b, false).Single(x => x.LastName == "Gamma").Department.Name);
                // No active employees remain in the old company.
                Assert.Empty(addresses.GetEmployees(a, false));
                Assert.Equal(new[] { "Alpha", "Beta", "Gamma" }, addresses.GetEmployees(b, false).Select(x => x.LastName));

                addresses.DeleteEmployee(cora, "left");
                Assert.True(addresses.SaveChanges());
                Assert.True(cora.Deleted);
                Assert.Equal("left", cora.ReasonDeleted);
                Assert.Equal("Clara Clerk", cora.UserDeleted);
                // A deleted employee is left out even when inactive ones are included.
                Assert.DoesNotContain(cora, addresses.GetEmployees(a, true));

                // Project assignment: the employee's company joins the project once.
                var project = new Project { Name = "Harbour " + Guid.NewGuid() };
                var assignment = addresses.AddEmployeeToProject(anna, project);
                Assert.True(addresses.SaveChanges());
                addresses.AddEmployeeToProject(bert, project);
                Assert.True(addresses.SaveChanges());
                // The company appears once, though two of its employees are assigned.
                Assert.Equal(new[] { b }, addresses.GetProjectCompanies(project).Select(x => x.Company));
                Assert.Equal(new[] { project }, addresses.GetProjectEmployees(anna).Select(x => x.Project));
                Assert.Equal(2, addresses.GetProjectEmployees(b, project).Count);
                Assert.Equal(2, addresses.GetEmployees(project, b).Count);
                // Removing the one assignment leaves the employee with no projects.
                addresses.RemoveEmployeeFromProject(assignment);
                Assert.True(addresses.SaveChanges());
                Assert.Empty(addresses.GetProjectEmployees(anna));
            }
        }

        /// <summary>
        /// ExportVCard asks for the file through WPF's SaveFileDialog (not run here), then writes the card
        /// VCardHelper fills; that filling is reached directly and the card written through BELVOVEX.Tools' VCard. The country is
        /// one the administration adds (by its name only).
        /// </summary>
        [Fact]
        public void VCard_FilledFromEmployeeAndCompany()
        {
            // The country is added through AdminController by its name only.
            Country germany;
            using (var admin = new TALDAREN.Controllers.Admin.AdminController(db.Manager, "admin"))
                germany = admin.AddCountry("Germany");
            var employee = new Employee
            {
                FirstName = "Anna", LastName = "Alpha", Title = "Dr.", Position = "Engineer", Birthday = new DateTime(1980, 2, 3),
                Phone = "111", Mobile = "222", Email = "anna@example.com",
                Company = new Company { Name = "Alpha Bau", Street = "Main Street 1", Zip = "12345", Town = "Berlin", Country = germany },
            };
            // CreateVCard is private and static, so it is reached through reflection with no
            // target instance.
            var fill = typeof(VCardHelper).GetMethod("CreateVCard", BindingFlags.NonPublic | BindingFlags.Static);
            var card = (VCard)fill.Invoke(null, new object[] { employee });
            var file = Path.Combine(db.Folder, "anna.vcf");
            // GenerateVCard returns true once the file has been written.
            Assert.True(card.GenerateVCard(file, FileMode.Create));

            // The ADR field follows the vCard order: post office box, extended address, street,
            // locality, region, postal code, country. Fields left empty appear as nothing between
            // the semicolons.
            Assert.Equal(new[]
            {
                "BEGIN:VCARD", "VERSION:2.1", "N:Alpha;Anna", "FN:Anna Alpha", "ORG:Alpha Bau", "TITLE:Dr.", "ROLE:Engineer", "BDAY:1980-02-03",
                "TEL;Office:111", "TEL;Cell:222", "EMAIL;INTERNET:anna@example.com", "ADR;Work:;;Main Street 1;Berlin;;12345;Germany", "END:VCARD",
            }, File.ReadAllLines(file));
        }

        /// <summary>
        /// The seeded administrator belongs to the company seeded with him: the list over all companies shows him with
        /// it, and his card is filled.
        /// </summary>
        [Fact]
        public void VCard_OfSeededAdministratorFilledWithHisCompany()
        {
            using (var addresses = new AddressesController(db.Manager, clerk))
            {
                // GetEmployees(true) spans all companies, and the seeded administrator's employee
                // has the role name as last name.
                var admin = addresses.GetEmployees(true).Single(x => x.LastName == TALDARENInitializer.AdminRoleName);
                Assert.Equal(TALDARENInitializer.AdminRoleName, admin.Company.Name);
                var fill = typeof(VCardHelper).GetMethod("CreateVCard", BindingFlags.NonPublic | BindingFlags.Static);
                // The card's organization is the administrator's company, which the seeding named
                // after the role.
                Assert.Equal(TALDARENInitializer.AdminRoleName, ((VCard)fill.Invoke(null, new object[] { admin })).Organization);
            }
        }
    }
}
