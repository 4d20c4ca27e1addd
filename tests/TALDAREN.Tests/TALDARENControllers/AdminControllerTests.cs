/*
 * Exercises the administration controller against the shared core database: lookup lists with
 * locking and replacement on delete, logos and letter images, the recycle bin for companies and
 * employees, and the intranet front page setting. Each step runs through its own AdminController
 * or context, opened and disposed in turn. What one step saved is therefore read back by the next
 * from the database, not from a tracked object, and only integer IDs pass between steps. Lists are
 * emptied after checking so later tests of the collection find them as before.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using TALDAREN.Controllers.Addresses;
using TALDAREN.Controllers.Admin;
using TALDAREN.Controllers.Intranet;
using TALDAREN.Model;
using Xunit;
using Texts = TALDAREN.ResX.TALDAREN;

namespace TALDAREN.Tests.TALDARENControllers
{
    /// <summary>
    /// Joining the "Core" collection gives this class the one CoreDatabase fixture shared with the
    /// other classes of the collection, and xUnit does not run tests of one collection in parallel,
    /// so data left by one test is seen by the next.
    /// </summary>
    [Collection("Core")]
    public class AdminControllerTests
    {
        private readonly CoreDatabase db;

        public AdminControllerTests(CoreDatabase db) => this.db = db;

        /// <summary>
        /// Reads the ID property by reflection, so CheckList can get the key of any lookup item or
        /// referencing entity without knowing its type.
        /// </summary>
        private static int Id(object item) => (int)item.GetType().GetProperty("ID").GetValue(item);

        /// <summary>
        /// Gives a name like "N" followed by eight hex digits of a new Guid, so repeated runs
        /// against the shared database don't collide on names.
        /// </summary>
        private static string Name() => "N" + Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>
        /// The pattern every lookup list of the administration follows: three items added (one locked), one entity
        /// referencing the first; deleting the locked item and deleting an item in favour of itself are refused through
        /// DataError; deleting the first with a replacement moves the reference to the replacement.
        /// </summary>
        private void CheckList<T, R>(Func<AdminController, T> add, Func<AdminController, List<T>> get, Action<AdminController, T, T> delete,
            Func<TALDARENContext, DbSet<R>> references, Action<R, T> set, Func<R, T> read, Action<TALDARENContext, R> prepare = null)
            where T : class where R : class, new()
        {
            // Only IDs cross from one using block to the next, because each block has its own
            // controller or context and the objects of one are not tracked by another.
            int item, locked, replacement, reference;
            using (var admin = new AdminController(db.Manager, "admin"))
            {
                var x = add(admin);
                var l = add(admin);
                var r = add(admin);
                // Locked is set by reflection since T is only known to be a class; it is saved
                // with the rest, so the second item becomes the system option the delete must
                // refuse.
                l.GetType().GetProperty("Locked").SetValue(l, true);
                // The save gives the three items their database IDs, read right after.
                Assert.True(admin.SaveChanges());
                item = Id(x);
                locked = Id(l);
                replacement = Id(r);
            }
            using (var context = db.NewContext())
            {
                // The new() constraint on R lets the test build a referencing entity of any type.
                var r = new R();
                // Fills what the referencing entity needs before it can be saved, such as a
                // required project, for the types that have such fields.
                prepare?.Invoke(context, r);
                set(r, context.Set<T>().Find(item));
                references(context).Add(r);
                context.SaveChanges();
                reference = Id(r);
            }
            using (var admin = new AdminController(db.Manager, "admin"))
            {
                var errors = new List<string>();
                // Refusals surface only as DataError events, so their messages are gathered here
                // and compared afterwards.
                admin.DataError += (s, e) => errors.Add(e.ErrorException.Message);
                var list = get(admin);
                // Items are taken from this controller's own list so the delete calls get the
                // instances it tracks.
                T find(int id) => list.Single(x => Id(x) == id);

                delete(admin, find(locked), null);
                delete(admin, find(item), find(item));
                // Both refusals are expected in call order, each with the item formatted into its
                // resource message; neither throws.
                Assert.Equal(new[] { string.Format(Texts.OptionIsSystemOption, find(locked)), string.Format(Texts.OptionAndReplacementAreEqual, find(item)) }, errors);
                // A valid delete with a replacement; the save commits both the removal and the
                // moved reference.
                delete(admin, find(item), find(replacement));
                Assert.True(admin.SaveChanges());
            }
            using (var context = db.NewContext())
            {
                Assert.Null(context.Set<T>().Find(item));
                Assert.NotNull(context.Set<T>().Find(locked));
                // The reference that pointed at the deleted item now holds the replacement's ID.
                Assert.Equal(replacement, Id(read(references(context).Find(reference))));

                // What is left goes, so the lists of the shared database are as the other tests expect them.
                references(context).Remove(references(context).Find(reference));
                // The remaining items are removed only after the referencing row, which still
                // points at the replacement.
                context.Set<T>().Remove(context.Set<T>().Find(locked));
                context.Set<T>().Remove(context.Set<T>().Find(replacement));
                context.SaveChanges();
            }
        }

        [Fact]
        public void LookupListsOfAddressesAndProjects_RefuseLockedAndMoveReferences()
        {
            // Each call pairs one lookup list with an entity set that references it, plus the
            // setter and getter for that reference.
            CheckList(a => a.AddCompanyCategory(Name()), a => a.GetCompanyCategories(), (a, x, r) => a.DeleteCompanyCategory(x, r),
                c => c.Companies, (r, x) => r.Category = x, r => r.Category);
            CheckList(a => a.AddLanguage(Name()), a => a.GetLanguages(), (a, x, r) => a.DeleteLanguage(x, r),
                c => c.Employees, (r, x) => r.Language = x, r => r.Language);
            CheckList(a => a.AddCountry(Name()), a => a.GetCountries(), (a, x, r) => a.DeleteCountry(x, r),
                c => c.Companies, (r, x) => r.Country = x, r => r.Country);
            CheckList(a => a.AddCertificateType(Name()), a => a.GetCertificateTypes(), (a, x, r) => a.DeleteCertificateType(x, r),
                c => c.Certificates, (r, x) => r.CertificateType = x, r => r.CertificateType);
            CheckList(a => a.AddProjectStatus(Name()), a => a.GetProjectStatuses(), (a, x, r) => a.DeleteProjectStatus(x, r),
                c => c.Projects, (r, x) => r.Status = x, r => r.Status);
            CheckList(a => a.AddRegion(Name()), a => a.GetRegions(), (a, x, r) => a.DeleteRegion(x, r),
                c => c.Roles, (r, x) => r.Region = x, r => r.Region);

            // A new item goes after the last one saved.
            using (var admin = new AdminController(db.Manager, "admin"))
            {
                var first = admin.AddLanguage(Name());
                Assert.True(admin.SaveChanges());
                // If the saved item got Order 5, the next one added gets 6; the second item is
                // never saved, as the controller is disposed without SaveChanges.
                Assert.Equal(first.Order + 1, admin.AddLanguage(Name()).Order);
            }
        }

        [Fact]
        public void LookupListsOfModules_RefuseLockedAndMoveReferences()
        {
            CheckList(a => a.AddDeficiencyType(Name()), a => a.GetDeficiencyTypes(), (a, x, r) => a.DeleteDeficiencyType(x, r),
                c => c.Deficiencies, (r, x) => r.DeficiencyType = x, r => r.DeficiencyType, (c, r) =>
                {
                    // The project is saved at once because its ID only exists after the save, and
                    // the deficiency takes that ID as ProjectID.
                    var project = c.Projects.Add(new Project { Name = Name() });
                    c.SaveChanges();
                    r.ProjectID = project.ID;
                });
            CheckList(a => a.AddDeficiencyStatus(Name()), a => a.GetDeficiencyStatuses(), (a, x, r) => a.DeleteDeficiencyStatus(x, r),
                c => c.DeficiencyCausers, (r, x) => r.Status = x, r => r.Status, (c, r) =>
                {
                    // A causer belongs to a deficiency and a company (both required).
                    r.Deficiency = new Deficiency { Project = new Project { Name = Name() } };
                    r.Company = new Company { Name = Name() };
                });
            CheckList(a => a.AddContractType(Name()), a => a.GetContractTypes(), (a, x, r) => a.DeleteContractType(x, r),
                c => c.Opportunities, (r, x) => r.ContractType = x, r => r.ContractType);
            CheckList(a => a.AddContractStatus(Name()), a => a.GetContractStatuses(), (a, x, r) => a.DeleteContractStatus(x, r),
                c => c.Set<Subcontract>(), (r, x) => r.ContractStatus = x, r => r.ContractStatus);
            CheckList(a => a.AddOpportunityStatus(Name()), a => a.GetOpportunityStatuses(), (a, x, r) => a.DeleteOpportunityStatus(x, r),
                c => c.Opportunities, (r, x) => r.Status = x, r => r.Status);
            CheckList(a => a.AddTenderType(Name()), a => a.GetTenderTypes(), (a, x, r) => a.DeleteTenderType(x, r),
                c => c.Opportunities, (r, x) => r.TenderType = x, r => r.TenderType);
            // Building types are a collection on the opportunity, so the reference is set by
            // adding to it and read back as its single entry.
            CheckList(a => a.AddBuildingType(Name()), a => a.GetBuildingTypes(), (a, x, r) => a.DeleteBuildingType(x, r),
                c => c.Opportunities, (r, x) => r.BuildingTypes.Add(x), r => r.BuildingTypes.Single());
            CheckList(a => a.AddTodoStatus(Name()), a => a.GetTodoStatuses(), (a, x, r) => a.DeleteTodoStatus(x, r),
                c => c.TodoItems, (r, x) => r.Status = x, r => r.Status);
            CheckList(a => a.AddTodoPriority(Name()), a => a.GetTodoPriorities(), (a, x, r) => a.DeleteTodoPriority(x, r),
                c => c.TodoItems, (r, x) => r.Priority = x, r => r.Priority);
            CheckList(a => a.AddTimeCategory(Name()), a => a.GetTimeCategories(), (a, x, r) => a.DeleteTimeCategory(x, r),
                c => c.Set<TimeStandard>(), (r, x) => r.Category = x, r => r.Category);
            // QC phases and trades are added without a name argument.
            CheckList(a => a.AddQCPhase(), a => a.GetQCPhases(), (a, x, r) => a.DeleteQCPhase(x, r),
                c => c.QCTemplates, (r, x) => r.QCPhase = x, r => r.QCPhase);
            CheckList(a => a.AddQCTrade(), a => a.GetQCTrades(), (a, x, r) => a.DeleteQCTrade(x, r),
                c => c.QCTemplates, (r, x) => r.QCTrade = x, r => r.QCTrade);
        }

        [Fact]
        public void LogosAndLetterImages()
        {
            var folder = Directory.CreateDirectory(Path.Combine(db.Folder, "images")).FullName;
            // Writes a blank bitmap of the given width and height 2, as PNG or GIF by the file's
            // extension, so images can be told apart by width alone.
            string Picture(string name, int width)
            {
                var file = Path.Combine(folder, name);
                using (var bitmap = new Bitmap(width, 2))
                    bitmap.Save(file, file.EndsWith(".png") ? ImageFormat.Png : ImageFormat.Gif);
                return file;
            }
            // Decodes stored bytes back to an image to compare sizes, e.g. a logo made 5 pixels
            // wide reads back as 5×2.
            Size SizeOf(byte[] data)
            {
                using (var image = Image.FromStream(new MemoryStream(data)))
                    return image.Size;
            }

            using (var admin = new AdminController(db.Manager, "admin"))
            {
                Assert.True(admin.CanEdit());
                // A missing logo file gives null, while a missing address image file throws
                // FileNotFoundException; the two calls treat missing files differently.
                Assert.Null(admin.AddLogo(Path.Combine(folder, "missing.png")));
                // A GIF is refused with NotSupportedException rather than null.
                Assert.Throws<NotSupportedException>(() => admin.AddLogo(Picture("logo.gif", 5)));
                Assert.Throws<FileNotFoundException>(() => admin.SetAddressImage(Path.Combine(folder, "missing.png")));
            }

            int logoID;
            using (var admin = new AdminController(db.Manager, "admin"))
            {
                var logo = admin.AddLogo(Picture("company logo.png", 5));
                // The logo is named after its file without the extension.
                Assert.Equal("company logo", logo.Name);
                Assert.Equal(new Size(5, 2), SizeOf(logo.Data));
                admin.SetAddressImage(Picture("address.png", 3));
                admin.SetLetterHeader(Picture("header.png", 4));
                admin.SetLetterFooter(Picture("footer.png", 6));
                Assert.True(admin.SaveChanges());
                logoID = logo.ID;
            }
            using (var admin = new AdminController(db.Manager, "admin"))
            {
                Assert.Contains(admin.GetLogos(), x => x.ID == logoID);
                Assert.Equal(new Size(3, 2), SizeOf(admin.GetAddressImage()));
                Assert.Equal(new Size(4, 2), SizeOf(admin.GetLetterHeader()));
                Assert.Equal(new Size(6, 2), SizeOf(admin.GetLetterFooter()));
                // Clearing the footer and deleting the logo are committed together; the header
                // stays as set, which the context check below expects.
                admin.ClearLetterFooter();
                admin.DeleteLogo(admin.GetLogos().Single(x => x.ID == logoID));
                Assert.True(admin.SaveChanges());
            }
            using (var context = db.NewContext())
            {
                Assert.Null(context.Logos.Find(logoID));
                // Single() relies on the database holding exactly one application template row.
                Assert.Null(context.ApplicationTemplates.Single().LetterFooter);
                Assert.NotNull(context.ApplicationTemplates.Single().LetterHeader);
            }
        }

        [Fact]
        public void RecycleBin_ListsRestoresAndDeletesCompaniesAndEmployees()
        {
            // The factory's file manager is used directly so stored files can be checked after the
            // controllers have removed them.
            var files = TALDAREN.Controllers.Files.FileManagerFactory.Instance.FileManager;
            var document = Path.Combine(db.Folder, "certificate.txt");
            File.WriteAllText(document, "certified");
            int companyID, subID, employeeID, projectID;
            Guid photo;
            using (var addresses = new AddressesController(db.Manager, "admin"))
            {
                var company = addresses.AddCompany();
                company.Name = "Recycled " + Name();
                var sub = addresses.AddCompany();
                sub.Name = Name();
                sub.MainCompany = company;
                var employee = addresses.AddEmployee(company);
                employee.LastName = "Binned";
                // The upload returns the Guid under which the bytes are stored; the employee keeps
                // it as its photo.
                photo = files.Upload(new byte[] { 7 });
                employee.GUID = photo;
                addresses.AddAttachment(addresses.AddEmployeeCertificate(employee), document);
                addresses.AddAttachment(addresses.AddCertificate(company, null), document);
                addresses.AddAttachment(company, document);
                addresses.AddDepartment(company, "Site");
                var project = new Project { Name = Name() };
                // The project is only handed to the controller here; its ID is read after the save
                // that stores it.
                addresses.AddEmployeeToProject(employee, project);
                Assert.True(addresses.SaveChanges());
                companyID = company.ID;
                subID = sub.ID;
                employeeID = employee.ID;
                projectID = project.ID;

                // Deleting with a reason moves the company to the recycle bin, and the admin lists
                // below show both the company and its employee there.
                addresses.DeleteCompany(company, "closed");
                Assert.True(addresses.SaveChanges());
            }

            Guid certificateFile;
            using (var admin = new AdminController(db.Manager, "admin"))
            {
                Assert.Contains(admin.GetDeletedCompanies(), x => x.ID == companyID);
                var employee = admin.GetDeletedEmployees().Single(x => x.ID == employeeID);
                // Restoring the employee restores its company at the same time, so after the save
                // the company leaves the list of deleted companies.
                AdminController.AdminUndeleteEmployee(employee);
                Assert.False(employee.Deleted || employee.Company.Deleted);
                Assert.True(admin.SaveChanges());
                Assert.DoesNotContain(admin.GetDeletedCompanies(), x => x.ID == companyID);

                // The certificate's file Guid is read while the employee still exists, since the
                // permanent delete removes the rows holding it.
                certificateFile = employee.Certificates.Single().Attachments.Single().GUID.Value;
                admin.AdminDeleteCompany(employee.Company);
                Assert.True(admin.SaveChanges());
            }
            // Both the photo and the certificate attachment file are gone from the file store.
            Assert.Null(files.Download(photo));
            Assert.Null(files.Download(certificateFile));
            using (var context = db.NewContext())
            {
                Assert.Null(context.Companies.Find(companyID));
                Assert.Null(context.Employees.Find(employeeID));
                // The subsidiary survives, with its link to the main company cleared.
                Assert.Null(context.Companies.Find(subID).MainCompany);
                Assert.False(context.ProjectEmployees.Any(x => x.ProjectID == projectID));
                Assert.False(context.ProjectCompanies.Any(x => x.ProjectID == projectID));
                Assert.Empty(context.Departments.Where(x => x.Company.ID == companyID));
            }
        }

        [Fact]
        public void Intranet_RightAndFrontPage()
        {
            using (var context = db.NewContext())
            {
                // All settings rows are removed, so the controllers must cope with none stored.
                context.ApplicationSettings.RemoveRange(context.ApplicationSettings);
                // A user without a role, who must not see the intranet.
                context.Users.Add(new User { UserName = "reader" });
                context.SaveChanges();
            }
            using (var intranet = new IntranetController(db.Manager, "reader"))
                Assert.False(intranet.CanShow());
            using (var intranet = new IntranetController(db.Manager, "admin"))
            {
                Assert.True(intranet.CanShow());
                // Although the rows were removed, the default front page address comes back.
                Assert.Equal("http://www.frontpage.example/", intranet.GetApplicationSettings().FrontPageURL);
            }
            using (var admin = new AdminController(db.Manager, "admin"))
            {
                Assert.Equal("http://www.frontpage.example/", admin.GetURL());
                // The new address is stored by the admin controller and read back by a fresh
                // intranet controller below.
                admin.SetURL("http://intranet.example/start");
                Assert.True(admin.SaveChanges());
            }
            using (var intranet = new IntranetController(db.Manager, "admin"))
                Assert.Equal("http://intranet.example/start", intranet.GetApplicationSettings().FrontPageURL);
        }
    }
}
