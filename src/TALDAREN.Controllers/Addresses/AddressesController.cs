/*
 * Manages companies, their departments, certificates, attachments, employees and project links
 * through the Entity Framework context inherited from GeneralController. Most read methods build a
 * LINQ query on that context and run it through Executor. Add, change and delete methods only
 * alter tracked entities, so the caller has to save afterwards; MergeCompanies is the one method
 * here that calls SaveChanges itself. File uploads record their IDs in UploadedFiles, and most
 * file removals are queued by GUID in FilesToDelete. Companies and employees can be removed in two
 * ways: a soft delete that stamps the Deleted flag, reason, user and date, or an admin delete that
 * removes the rows together with their dependent records.
 */
using TALDAREN.Controllers.Configuration;
using TALDAREN.Controllers.Files;
using TALDAREN.Model;
using TALDAREN.ResX;
using BELVOVEX.Tools.Text;
using ES.WPF.Drawing;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Windows.Media.Imaging;

namespace TALDAREN.Controllers.Addresses
{
    /// <summary>
    /// Controller for the address book. It implements IAttachmentManager for company certificates,
    /// companies and employee certificates, which is why several AddAttachment, GetAttachments and
    /// DeleteAttachment overloads exist that differ only in their entity type.
    /// </summary>
    public class AddressesController : GeneralController, IAttachmentManager<Certificate, CertificateAttachment>, IDBControllerBase, IAttachmentManager<Company, CompanyAttachment>, IAttachmentManager<EmployeeCertificate, EmployeeCertificateAttachment>
    {
        public AddressesController(ConnectionManager connectionManager, string userName) : base(connectionManager, userName)
        {
        }

        public AddressesController(string userName) : base(userName)
        {
        }

        /// <summary>
        /// The Can… methods map one UI permission each onto a right, using HasRight from the base
        /// class. They only answer a question; none of the data methods below check rights, so
        /// callers must guard edits themselves.
        /// </summary>
        public bool CanEdit()
        {
            return HasRight(Rights.EditAddressCompanyData);
        }

        public bool CanEditCompanyCertificates()
        {
            return HasRight(Rights.EditAddressesCompanyCertificates);
        }

        public bool CanEditCompanyHierarchy()
        {
            return HasRight(Rights.EditAddressesCompanyHierarchy);
        }

        public bool CanEditDepartments()
        {
            return HasRight(Rights.EditAddressesDepartments);
        }

        public bool CanEditEmployeeCertificates()
        {
            return HasRight(Rights.EditAddressesEmployeeCertificates);
        }

        public bool CanEditEmployeeData()
        {
            return HasRight(Rights.EditAddressesEmployeeData);
        }

        public bool CanEditEmployeePrivateData()
        {
            return HasRight(Rights.EditPrivateEmployeeData);
        }

        public bool CanEditProjectAssignments()
        {
            return HasRight(Rights.EditAddressesProjectAssignments);
        }

        public bool CanEditExtendedData()
        {
            return HasRight(Rights.ViewAddressesExtendedData);
        }

        public bool CanPrint()
        {
            return HasRight(Rights.PrintAddress);
        }

        #region Company

        public List<Company> GetCompanies()
        {
            // The Include calls load Category and Country in the same query, so list views can
            // show them without extra round trips. Soft-deleted companies are filtered out and the
            // rest come back sorted by Name.
            IQueryable<Company> query = context.Companies.Include(x => x.Category).Include(x => x.Country).OrderBy(x => x.Name).Where(x => x.Deleted == false);
            return Executor.GetList(query);
        }

        public Company GetMyCompany()
        {
            // Walks user → employee → company and returns null as soon as a link is missing: no
            // logged-in user, a user not tied to an employee, or an employee ID that GetEmployee
            // cannot resolve.
            if(User != null)
            {
                if(User.EmployeeID != null)
                {
                    Employee employee = GetEmployee(User.EmployeeID.Value);
                    if(employee != null)
                    {
                        return employee.Company;
                    }
                }
            }
            return null;
        }

        public List<Company> GetSimilarCompanies(string companyName)
        {
            // Duplicate-candidate search. It loads every non-deleted company through GetCompanies
            // and compares each name in memory with Phonetic.IsEqual, so its cost grows with the
            // whole company table.
            List<Company> result = new List<Company>();

            // Null or empty input returns an empty list. A name made only of spaces passes this
            // guard and is still compared.
            if (string.IsNullOrEmpty(companyName))
            {
                return result;
            }

            foreach (Company item in GetCompanies())
            {
                // Companies with a blank Name are skipped before the phonetic comparison.
                if(!string.IsNullOrWhiteSpace(item.Name) && Phonetic.IsEqual(item.Name, companyName))
                {
                    result.Add(item);
                }
            }
                        
            return result;
        }

        /// <summary>
        /// Bulk-loads navigation collections for companies that are already tracked, in one query
        /// instead of one lazy load per collection and company. The result list is discarded: the
        /// query runs only so the context fills the included collections on the tracked entities.
        /// </summary>
        public void LoadCompanyDetails(List<Company> items)
        {
            if(items == null || items.Count() == 0)
            {
                return;
            }

            // An IN list of the IDs. The query below filters on ids.Contains, which becomes a SQL
            // IN clause.
            List<int> ids = items.ConvertAll(x => x.ID);
            var query = context.Companies.Include(x => x.Attachments).Include(x => x.Category).Include(x => x.Certificates).Include(x => x.Country).Include(x => x.Departments).Include(x => x.Employees).Include(x => x.MainCompany).Include(x => x.ProjectCompanies).Include(x => x.SubCompanies).Where(x => ids.Contains(x.ID));
            Executor.GetList(query);
        }

        public Company AddCompany()
        {
            // The new company is attached as Added but not saved. All properties keep their
            // defaults until the caller fills them in and saves.
            Company result = new Company();
            context.Companies.Add(result);
            return result;
        }

        /// <summary>
        /// Hard delete. Every dependent row is removed before the company itself: employees through
        /// AdminDeleteEmployee, attachments with their files queued, certificates along with their
        /// attachments, departments and project links. Sub-companies are detached by clearing
        /// MainCompany, not deleted.
        /// </summary>
        public void AdminDeleteCompany(Company item)
        {
            // Each collection is copied with ToList before the loop, so the deletes, which can
            // change these collections, never modify the sequence being enumerated.
            item.Employees.ToList().ForEach(x => AdminDeleteEmployee(x));
            item.Attachments.ToList().ForEach(x => DeleteAttachment(x, context.CompanyAttachments));
            item.Certificates.ToList().ForEach(x =>
            {
                x.Attachments.ToList().ForEach(y => DeleteAttachment(y, context.CertificateAttachments));
                DeleteItem(x, context.Certificates);
            });
            item.Departments.ToList().ForEach(x => DeleteItem(x, context.Departments));
            item.ProjectCompanies.ToList().ForEach(x => DeleteItem(x, context.ProjectCompanies));
            item.SubCompanies.ToList().ForEach(x => x.MainCompany = null);
            DeleteItem(item, context.Companies);
        }

        /// <summary>
        /// Soft delete. Each employee is soft-deleted first with a reason text built from the
        /// company and the given reason, then the company gets its own Deleted flag, reason, user
        /// and timestamp. Rows stay in the database, and GetCompanies and GetEmployees hide them
        /// afterwards.
        /// </summary>
        public void DeleteCompany(Company company, string reason)
        {
            // The employees are loaded explicitly when needed, so none are missed because the
            // collection was never loaded.
            context.Entry<Company>(company).LoadCollectionIfNotLoaded(x => x.Employees);
            foreach(Employee employee in company.Employees)
            {
                DeleteEmployee(employee, string.Format(TALDAREN.ResX.TALDAREN.CompanyWasDeleted, company, reason));
            }
            
            company.Deleted = true;
            company.ReasonDeleted = reason;
            // The deleting user's name is stored only when the current user is linked to an
            // employee. Otherwise UserDeleted keeps its previous value.
            if(User != null && User.Employee != null)
            {
                company.UserDeleted = User.Employee.Name;
            }
            company.DateDeleted = DateTime.Now;
        }

        /// <summary>
        /// Reloads the company from the database via RefreshItem. Departments, employees and
        /// project links are reloaded separately, because refreshing the entity alone would leave
        /// these collections as they are in memory.
        /// </summary>
        public void RefreshCompany(Company item)
        {
            RefreshItem(item, context.Companies);
            context.ReloadCollection(item, x => x.Departments);
            context.ReloadCollection(item, x => x.Employees);
            context.ReloadCollection(item, x => x.ProjectCompanies);
        }

        /// <summary>
        /// Merges company2 into company1, and company1 survives. A scalar field of company1 takes
        /// company2's value only when it is blank, or null for Category and Country, so data
        /// already in company1 always wins. Every dependent collection of company2 is moved to
        /// company1 by reassigning Company. Finally company2 is soft-deleted with a merge reason
        /// and everything is saved at once.
        /// </summary>
        public void MergeCompanies(Company company1, Company company2)
        {
            // Preloads both companies' main collections in one query. The
            // LoadCollectionIfNotLoaded calls below then cover the collections that
            // LoadCompanyDetails does not include.
            LoadCompanyDetails(new List<Company>() { company1, company2 });

            if(string.IsNullOrWhiteSpace(company1.Address1))
            {
                company1.Address1 = company2.Address1;
            }
            if (string.IsNullOrWhiteSpace(company1.Address2))
            {
                company1.Address2 = company2.Address2;
            }
            if (string.IsNullOrWhiteSpace(company1.Address3))
            {
                company1.Address3 = company2.Address3;
            }
            context.Entry<Company>(company2).LoadCollectionIfNotLoaded(x => x.Attachments);
            // ToList takes a snapshot, because reassigning item.Company can take the item out of
            // company2.Attachments while the loop is still running. The same applies to every loop
            // in this method.
            foreach (CompanyAttachment item in company2.Attachments.ToList())
            {
                item.Company = company1;
            }
            if (company1.Category == null)
            {
                company1.Category = company2.Category;
            }
            context.Entry<Company>(company2).LoadCollectionIfNotLoaded(x => x.Certificates);
            foreach (Certificate item in company2.Certificates.ToList())
            {
                item.Company = company1;
            }
            if(string.IsNullOrWhiteSpace(company1.Comment))
            {
                company1.Comment = company2.Comment;
            }
            context.Entry<Company>(company2).LoadCollectionIfNotLoaded(x => x.ContractingPointOfContactOpportunity);
            foreach (OpportunityContractingPointOfContact item in company2.ContractingPointOfContactOpportunity.ToList())
            {
                item.Company = company1;
            }
            context.Entry<Company>(company2).LoadCollectionIfNotLoaded(x => x.ContractingPointOfContactProject);
            foreach (ProjectContractingPointOfContact item in company2.ContractingPointOfContactProject.ToList())
            {
                item.Company = company1;
            }
            if(company1.Country == null)
            {
                company1.Country = company2.Country;
            }
            context.Entry<Company>(company2).LoadCollectionIfNotLoaded(x => x.DailyReportMachines);
            foreach (MachineOperation item in company2.DailyReportMachines.ToList())
            {
                item.Company = company1;
            }
            context.Entry<Company>(company2).LoadCollectionIfNotLoaded(x => x.DailyReportMaterialDeliveries);
            foreach (MaterialDelivery item in company2.DailyReportMaterialDeliveries.ToList())
            {
                item.Company = company1;
            }
            context.Entry<Company>(company2).LoadCollectionIfNotLoaded(x => x.DailyReportWorkers);
            foreach (Worker item in company2.DailyReportWorkers.ToList())
            {
                item.Company = company1;
            }
            context.Entry<Company>(company2).LoadCollectionIfNotLoaded(x => x.Deficiencies);
            foreach (DeficiencyCauser item in company2.Deficiencies.ToList())
            {
                item.Company = company1;
            }
            context.Entry<Company>(company2).LoadCollectionIfNotLoaded(x => x.Departments);
            foreach (Department item in company2.Departments.ToList())
            {
                item.Company = company1;
            }
            context.Entry<Company>(company2).LoadCollectionIfNotLoaded(x => x.DrawingDesigners);
            foreach (Designer item in company2.DrawingDesigners.ToList())
            {
                item.Company = company1;
            }
            if(string.IsNullOrWhiteSpace(company1.DUNS))
            {
                company1.DUNS = company2.DUNS;
            }
            if(string.IsNullOrWhiteSpace(company1.Email))
            {
                company1.Email = company2.Email;
            }
            context.Entry<Company>(company2).LoadCollectionIfNotLoaded(x => x.Employees);
            // Only active employees move to company1. Employees already soft-deleted stay with
            // company2.
            foreach (Employee item in company2.Employees.ToList())
            {
                if(!item.Deleted)
                {
                    item.Company = company1;
                }
            }
            if(string.IsNullOrWhiteSpace(company1.Fax))
            {
                company1.Fax = company2.Fax;
            }
            if(string.IsNullOrWhiteSpace(company1.Fields))
            {
                company1.Fields = company2.Fields;
            }
            if(string.IsNullOrWhiteSpace(company1.Homepage))
            {
                company1.Homepage = company2.Homepage;
            }
            if(string.IsNullOrWhiteSpace(company1.Name))
            {
                company1.Name = company2.Name;
            }
            if(string.IsNullOrWhiteSpace(company1.Phone))
            {
                company1.Phone = company2.Phone;
            }
            context.Entry<Company>(company2).LoadCollectionIfNotLoaded(x => x.Photos);
            foreach (PhotoResponsible item in company2.Photos.ToList())
            {
                item.Company = company1;
            }
            context.Entry<Company>(company2).LoadCollectionIfNotLoaded(x => x.ProjectCompanies);
            foreach (ProjectCompany item in company2.ProjectCompanies.ToList())
            {
                item.Company = company1;
            }
            if(string.IsNullOrWhiteSpace(company1.Street))
            {
                company1.Street = company2.Street;
            }
            context.Entry<Company>(company2).LoadCollectionIfNotLoaded(x => x.TechnicalPointOfContactOpportunity);
            foreach (OpportunityTechnicalPointOfContact item in company2.TechnicalPointOfContactOpportunity.ToList())
            {
                item.Company = company1;
            }
            context.Entry<Company>(company2).LoadCollectionIfNotLoaded(x => x.TechnicalPointOfContactProject);
            foreach (ProjectTechnicalPointOfContact item in company2.TechnicalPointOfContactProject.ToList())
            {
                item.Company = company1;
            }
            if(string.IsNullOrWhiteSpace(company1.Town))
            {
                company1.Town = company2.Town;
            }
            if(string.IsNullOrWhiteSpace(company1.TradeAssociation))
            {
                company1.TradeAssociation = company2.TradeAssociation;
            }
            if(string.IsNullOrWhiteSpace(company1.TradeAssociationNumber))
            {
                company1.TradeAssociationNumber = company2.TradeAssociationNumber;
            }
            foreach (WorkItem item in company2.DailyReportWorkItems.ToList())
            {
                item.Company = company1;
            }
            if(string.IsNullOrWhiteSpace(company1.Zip))
            {
                company1.Zip = company2.Zip;
            }

            // The reason text names company1 so the merge can be traced. DeleteCompany also
            // soft-deletes any employees still attached to company2, meaning the deleted ones left
            // behind above.
            DeleteCompany(company2, string.Format(TALDAREN.ResX.TALDAREN.CompanyMergedWith, company1.Name));
            // Unlike the other methods of this controller, a merge is committed right away, so the
            // caller should not expect to discard these changes.
            SaveChanges();
        }

        #endregion

        #region Department
        public List<Department> GetDepartments(Company company)
        {
            // A null company gives an empty list instead of an exception, so a view with no
            // selection can bind to the result directly.
            if (company == null)
            {
                return new List<Department>();
            }
            IQueryable<Department> query = context.Departments.Where(x => x.Company.ID == company.ID);
            return Executor.GetList(query);
        }

        public Department AddDepartment(Company company, string name)
        {
            // The department is added to the context set with its Company set. It is saved only
            // when the caller saves.
            Department result = new Department()
            {
                Name = name,
                Company = company
            };
            context.Departments.Add(result);
            return result;
        }

        public void DeleteDepartment(Department item)
        {
            // Employees are unlinked from the department before it is deleted, so they keep their
            // company and simply lose the department. The ToList snapshot protects the loop from
            // changes to the collection.
            foreach (Employee employee in item.Employees.ToList())
            {
                employee.Department = null;
            }
            DeleteItem(item, context.Departments);
        }
        #endregion


        #region Company Attachment
        public List<CompanyAttachment> GetAttachments(Company company)
        {
            // Unlike GetDepartments, this query does not check for null, so company must not be
            // null.
            IQueryable<CompanyAttachment> query = context.CompanyAttachments.Where(x => x.Company.ID == company.ID);
            return Executor.GetList(query);
        }

        public CompanyAttachment AddAttachment(Company item, string fileName)
        {
            // Uploads first and creates the attachment only on success. If UploadFile returns
            // null, nothing is added and the method returns null.
            FileData fileData = UploadFile(fileName);
            if(fileData != null)
            {
                // The uploaded file ID is recorded in UploadedFiles, the list of files this
                // controller has uploaded.
                UploadedFiles.Add(fileData.ID);

                CompanyAttachment attachment = new CompanyAttachment();
                // AddAttachmentData stores the file name, the uploaded ID and the CRC on the new
                // entity.
                attachment.AddAttachmentData(fileName, fileData.ID, fileData.CRC);
                item.Attachments.Add(attachment);
                return attachment;
            }
            return null;
        }

        public void DeleteAttachment(CompanyAttachment item)
        {
            // An attachment that has a stored file queues its GUID in FilesToDelete before the row
            // itself is deleted. Entries without a GUID just lose their row.
            if (item.GUID != null)
            {
                FilesToDelete.Add(item.GUID.Value);
            }
            DeleteItem(item, context.CompanyAttachments);
        }
        #endregion


        #region Company Certificates
        public List<Certificate> GetCertificates(Company company)
        {
            IQueryable<Certificate> query = context.Certificates.Where(x => x.Company.ID == company.ID);
            return Executor.GetList(query);
        }

        /// <summary>
        /// The certificate is linked only through the company's collection and gets just its type.
        /// The caller fills in the other fields.
        /// </summary>
        public Certificate AddCertificate(Company company, CertificateType type)
        {
            Certificate item = new Certificate()
            {
                CertificateType = type
            };
            company.Certificates.Add(item);
            return item;
        }

        public void DeleteCertificate(Certificate item)
        {
            // Attachments are loaded explicitly, so each of them goes through
            // DeleteCertificateAttachment, which queues their files, before the certificate row is
            // deleted.
            context.Entry<Certificate>(item).LoadCollectionIfNotLoaded(x => x.Attachments);
            item.Attachments.ToList().ForEach(x => DeleteCertificateAttachment(x));
            DeleteItem(item, context.Certificates);
        }
        #endregion


        #region Company Certificate Attachment
        public List<CertificateAttachment> GetCompanyCertificateAttachments(Certificate certificate)
        {
            IQueryable<CertificateAttachment> query = context.CertificateAttachments.Where(x => x.Certificate.ID == certificate.ID);
            return Executor.GetList(query);
        }

        /// <summary>
        /// The certificate is passed as object because of the calling interface. It is cast with
        /// as, so anything that is not a Certificate leads to a null dereference after the upload
        /// has succeeded.
        /// </summary>
        public IFileAttachment AddCompanyCertificateAttachment(object certificate, string fileName)
        {
            FileData fileData = UploadFile(fileName);
            if (fileData != null)
            {
                UploadedFiles.Add(fileData.ID);

                CertificateAttachment result = new CertificateAttachment();
                result.AddAttachmentData(fileName, fileData.ID, fileData.CRC);
                (certificate as Certificate).Attachments.Add(result);
                return result;
            }
            return null;
        }

        public void DeleteCertificateAttachment(CertificateAttachment item)
        {
            // Items already marked Deleted are skipped, so a second call does nothing. Items still
            // in the Added state are skipped as well: they never reach DeleteItem here and their
            // GUID is not queued.
            if(context.Entry<CertificateAttachment>(item).State != EntityState.Deleted && context.Entry<CertificateAttachment>(item).State != EntityState.Added)
            {
                if (item.GUID != null)
                {
                    FilesToDelete.Add(item.GUID.Value);
                }
                DeleteItem(item, context.CertificateAttachments);
            }
        }
        #endregion


        #region Company ProjectData
        public ProjectCompany AddCompanyToProject(Company company, Project project)
        {
            // A null company returns null and creates no link. The caller has to handle that
            // result.
            if (company == null)
            {
                return null;
            }
            // The link copies the company's current Category. Later category changes on the
            // company do not update it.
            ProjectCompany item = new ProjectCompany()
            {
                Project = project,
                Company = company,
                Category = company.Category
            };
            company.ProjectCompanies.Add(item);
            return item;
        }

        public List<ProjectCompany> GetProjectCompanies(Company company)
        {
            List<ProjectCompany> result = new List<ProjectCompany>();
            // Links are dropped if either the company or the project is soft-deleted. Project is
            // included because the rights filter below compares it.
            IQueryable<ProjectCompany> query = context.ProjectCompanies.Include(x => x.Project).Where(x => x.Company.ID == company.ID && x.Company.Deleted == false && x.Project.Deleted == false);
            result = Executor.GetList(query);

            // Users without access to all projects see only links whose Project appears in the
            // list returned by GetProjects. The list holds entity references, so this check
            // compares references, not IDs.
            if(!HasRight(Rights.HasAccessToAllProjects))
            {
                List<Project> projects = GetProjects();
                result.RemoveAll(x => !projects.Contains(x.Project));
            }

            return result;
        }

        public List<ProjectCompany> GetProjectCompanies(Project project)
        {
            // Project links are filtered on the ProjectID foreign key, and Company is included so
            // that company names can be shown.
            IQueryable<ProjectCompany> query = context.ProjectCompanies.Include(x => x.Company).Where(x => x.ProjectID == project.ID);
            return Executor.GetList(query);
        }

        public void RemoveCompanyFromProject(ProjectCompany item)
        {
            DeleteItem(item, context.ProjectCompanies);
        }
        #endregion


        #region General
        public List<CompanyCategory> GetCompanyCategories()
        {
            // Lookup lists are sorted by their Order column, not by name. The same applies to
            // contract statuses, certificate types, countries and languages below.
            IOrderedQueryable<CompanyCategory> query = context.CompanyCategories.OrderBy(i => i.Order);
            return Executor.GetList(query);
        }

        public List<ContractStatus> GetContractStatuses()
        {
            IOrderedQueryable<ContractStatus> query = context.ContractStatuses.OrderBy(i => i.Order);
            return Executor.GetList(query);
        }

        public List<CertificateType> GetCertificateTypes()
        {
            IOrderedQueryable<CertificateType> query = context.CertificateTypes.OrderBy(i => i.Order);
            return Executor.GetList(query);
        }
        #endregion



        #region Certificates
        public List<CertificateAttachment> GetAttachments(Certificate certificate)
        {
            IQueryable<CertificateAttachment> query = context.CertificateAttachments.Where(x => x.Certificate.ID == certificate.ID);
            return Executor.GetList(query);
        }

        /// <summary>
        /// Same upload-then-link pattern as the company overload. A failed upload returns null and
        /// leaves the certificate unchanged.
        /// </summary>
        public CertificateAttachment AddAttachment(Certificate certificate, string fileName)
        {
            FileData fileData = UploadFile(fileName);
            if (fileData != null)
            {
                UploadedFiles.Add(fileData.ID);

                CertificateAttachment result = new CertificateAttachment();
                result.AddAttachmentData(fileName, fileData.ID, fileData.CRC);
                certificate.Attachments.Add(result);
                return result;
            }
            return null;
        }

        public void DeleteAttachment(CertificateAttachment item)
        {
            // Same state guard as DeleteCertificateAttachment: items already Deleted or still
            // Added are left alone.
            if (context.Entry<CertificateAttachment>(item).State != EntityState.Deleted && context.Entry<CertificateAttachment>(item).State != EntityState.Added)
            {
                if (item.GUID != null)
                {
                    FilesToDelete.Add(item.GUID.Value);
                }
                DeleteItem(item, context.CertificateAttachments);
            }
        }
        #endregion


        #region Employees
        public List<Employee> GetEmployees(Company company, bool showInactive)
        {
            if (company == null)
            {
                return new List<Employee>();
            }
            // Only non-deleted employees of the given company are included. Inactive ones are
            // added only when showInactive is true, and the result is sorted by last name, then
            // first name.
            IQueryable<Employee> query = context.Employees.Where(x => x.Deleted == false && x.Company.ID == company.ID);
            if (!showInactive)
            {
                query = query.Where(x => x.Inactive == false);
            }
            query = query.OrderBy(x => x.LastName).ThenBy(x => x.FirstName);
            return Executor.GetList(query);
        }

        public List<Employee> GetEmployees(bool showInactive)
        {
            // Covers all companies, with Company loaded eagerly. Unlike the per-company overload,
            // the result is not sorted.
            IQueryable<Employee> query = context.Employees.Include(x => x.Company).Where(x => x.Deleted == false);
            if (!showInactive)
            {
                query = query.Where(x => x.Inactive == false);
            }
            return Executor.GetList(query);
        }

        public List<Employee> GetEmployees(Project project, Company company)
        {
            // Non-deleted employees of the company that have at least one ProjectEmployee row for
            // the project.
            IQueryable<Employee> query = context.Employees.Where(x => x.Deleted == false && x.Company.ID == company.ID && x.ProjectEmployees.Any(i => i.Project.ID == project.ID));
            return Executor.GetList(query);
        }

        public List<Employee> GetSimilarEmployees(string name)
        {
            // Loads all non-deleted employees and compares them in memory. The comparison uses
            // item.ToString(), while the blank check uses Name, so an employee with an empty Name
            // is skipped even if ToString would return text.
            List<Employee> result = new List<Employee>();

            if(string.IsNullOrEmpty(name))
            {
                return result;
            }

            IQueryable<Employee> query = context.Employees.Where(e => e.Deleted == false);
            List<Employee> allEmployees = Executor.GetList(query);

            foreach (Employee item in allEmployees)
            {
                if(!string.IsNullOrWhiteSpace(item.Name) && Phonetic.IsEqual(item.ToString(), name))
                {
                    result.Add(item);
                }
            }
            return result;
        }

        /// <summary>
        /// Same bulk Include preload as LoadCompanyDetails, for employees. The query result is
        /// discarded, and the included collections are loaded into the tracked employees.
        /// </summary>
        public void LoadEmployeeDetails(List<Employee> items)
        {
            if (items == null || items.Count() == 0)
            {
                return;
            }

            List<int> ids = items.ConvertAll(x => x.ID);
            var query = context.Employees.Include(x => x.Certificates).Include(x => x.Company).Include(x => x.Country).Include(x => x.Department).Include(x => x.ProjectEmployees).Where(x => ids.Contains(x.ID));
            Executor.GetList(query);
        }

        public BitmapSource GetEmployeePhoto(Employee item)
        {
            // Returns null without a stored photo GUID, and also when the download returns no data
            // or zero bytes. Only non-empty data is decoded by Images.LoadImage.
            if (item.GUID == null)
            {
                return null;
            }
            byte[] data = DownloadFile(item.GUID.Value);
            if (data != null && data.Length > 0)
            {
                return Images.LoadImage(data);
            }
            return null;
        }

        public void SetEmployeePhoto(Employee item, string fileName)
        {
            // The image is uploaded with the size limit MaxImageSize from the program settings. If
            // the upload returns null, the employee keeps its current GUID.
            ImageData imageData = UploadImageFile(fileName, ProgramSettingsHelper.Settings.MaxImageSize);
            if (imageData != null)
            {
                UploadedFiles.Add(imageData.ID);
                item.GUID = imageData.ID;
            }
        }

        public void DeleteEmployeePhoto(Employee item)
        {
            // The old photo is queued for deletion and the GUID is cleared, so GetEmployeePhoto
            // returns null from then on.
            if (item.GUID != null)
            {
                FilesToDelete.Add(item.GUID.Value);
            }
            item.GUID = null;
        }

        public Employee AddEmployee(Company company)
        {
            // Both sides of the relation are set: the employee goes into company.Employees and
            // gets Company, so the new employee is consistent in memory before it is saved.
            Employee item = new Employee();
            company.Employees.Add(item);
            item.Company = company;
            return item;
        }

        /// <summary>
        /// Hard delete: certificate attachments, certificates and project links are removed, then
        /// the employee row. The photo is removed at once with DeleteFile and is not queued in
        /// FilesToDelete.
        /// </summary>
        public void AdminDeleteEmployee(Employee item)
        {
            item.Certificates.ToList().ForEach(x =>
            {
                x.Attachments.ToList().ForEach(y => DeleteAttachment(y, context.EmployeeCertificateAttachments));
                DeleteItem(x, context.EmployeeCertificates);
            });
            item.ProjectEmployees.ToList().ForEach(x => DeleteItem(x, context.ProjectEmployees));
            if (item.GUID != null)
            {
                DeleteFile(item.GUID.Value);
            }
            DeleteItem(item, context.Employees);
        }

        /// <summary>
        /// Soft delete that keeps the row and stamps reason, user name and time. This method reads
        /// User.Employee without checking User for null, unlike DeleteCompany.
        /// </summary>
        public void DeleteEmployee(Employee item, string reason)
        {
            item.Deleted = true;
            item.ReasonDeleted = reason;
            if (User.Employee != null)
            {
                item.UserDeleted = User.Employee.Name;
            }
            item.DateDeleted = DateTime.Now;
        }

        public void RefreshEmployee(Employee item)
        {
            RefreshItem(item, context.Employees);
            context.ReloadCollection(item, x => x.Certificates);
        }

        /// <summary>
        /// Returns false and changes nothing if the target company already has an employee with the
        /// same first and last name. This check has no Deleted filter, so soft-deleted namesakes
        /// also block the move.
        /// </summary>
        public bool MoveEmployeeToCompany(Employee oldEmployee, Company newCompany, EmployeeMovingStrategy strategy, bool setInactive)
        {
            IQueryable<Employee> query = context.Employees.Where(x => x.CompanyID == newCompany.ID && x.LastName == oldEmployee.LastName && x.FirstName == oldEmployee.FirstName);
            Employee foundEmployee = Executor.GetFirstOrDefault(query);
            if(foundEmployee != null)
            {
                return false;
            }


            Company oldCompany = oldEmployee.Company;
            // CreateNew builds a copy in newCompany and marks the original inactive. Copy builds a
            // copy in the old company, with Inactive taken from setInactive, and then moves the
            // original, as Move does below. Move only reassigns the original.
            if(strategy == EmployeeMovingStrategy.CreateNew || strategy == EmployeeMovingStrategy.Copy)
            {
                Employee newEmployee;
                if(strategy == EmployeeMovingStrategy.Copy)
                {
                    newEmployee = AddEmployee(oldCompany);
                    newEmployee.Inactive = setInactive;
                }
                else
                {
                    newEmployee = AddEmployee(newCompany);
                    oldEmployee.Inactive = true;
                }
                // Copies personal, permit and contact fields. Photo, certificates and project
                // links are not copied, and for Copy the moved original keeps them.
                newEmployee.Birthday = oldEmployee.Birthday;
                newEmployee.Country = oldEmployee.Country;
                newEmployee.Department = oldEmployee.Department;
                newEmployee.Email = oldEmployee.Email;
                newEmployee.Fax = oldEmployee.Fax;
                newEmployee.FirstName = oldEmployee.FirstName;
                newEmployee.HomeStreet = oldEmployee.HomeStreet;
                newEmployee.HealthInsurance = oldEmployee.HealthInsurance;
                newEmployee.HealthInsuranceNumber = oldEmployee.HealthInsuranceNumber;
                newEmployee.HomeTown = oldEmployee.HomeTown;
                newEmployee.HomeZip = oldEmployee.HomeZip;
                newEmployee.Language = oldEmployee.Language;
                newEmployee.LastName = oldEmployee.LastName;
                newEmployee.Mobile = oldEmployee.Mobile;
                newEmployee.NotEU = oldEmployee.NotEU;
                newEmployee.PassportNumber = oldEmployee.PassportNumber;
                newEmployee.PassportValidUntil = oldEmployee.PassportValidUntil;
                newEmployee.PersonnelNumber = oldEmployee.PersonnelNumber;
                newEmployee.Phone = oldEmployee.Phone;
                newEmployee.PrivatePhone = oldEmployee.PrivatePhone;
                newEmployee.ResidencePermitUnlimited = oldEmployee.ResidencePermitUnlimited;
                newEmployee.ResidencePermitValidUntil = oldEmployee.ResidencePermitValidUntil;
                newEmployee.Salutation = oldEmployee.Salutation;
                newEmployee.Title = oldEmployee.Title;
                newEmployee.WorkPermitUnlimited = oldEmployee.WorkPermitUnlimited;
                newEmployee.WorkPermitValidUntil = oldEmployee.WorkPermitValidUntil;
            }

            // Moving clears the Department, because departments belong to the old company.
            if(strategy == EmployeeMovingStrategy.Move || strategy == EmployeeMovingStrategy.Copy)
            {
                oldEmployee.Company = newCompany;
                oldEmployee.Department = null;
            }
            return true;
        }
        #endregion


        #region Employee Certificates
        public List<EmployeeCertificate> GetEmployeeCertificates(Employee employee)
        {
            if (employee == null)
            {
                return new List<EmployeeCertificate>();
            }
            // Certificates are matched on the employee ID. A null employee gives an empty list.
            IQueryable<EmployeeCertificate> query = context.EmployeeCertificates.Where(x => x.Employee.ID == employee.ID);
            return Executor.GetList(query);
        }

        public EmployeeCertificate AddEmployeeCertificate(Employee employee)
        {
            EmployeeCertificate item = new EmployeeCertificate()
            {
                Employee = employee
            };
            employee.Certificates.Add(item);
            return item;
        }

        public void DeleteEmployeeCertificate(EmployeeCertificate item)
        {
            // A certificate already Deleted or still Added is skipped. Otherwise its attachments
            // are loaded, each one is deleted through DeleteAttachment so their files are queued,
            // and then the certificate row is deleted.
            if (context.Entry<EmployeeCertificate>(item).State != EntityState.Deleted && context.Entry<EmployeeCertificate>(item).State != EntityState.Added)
            {
                context.Entry<EmployeeCertificate>(item).LoadCollectionIfNotLoaded(x => x.Attachments);
                item.Attachments.ToList().ForEach(x => DeleteAttachment(x));
                DeleteItem(item, context.EmployeeCertificates);
            }
        }
        #endregion


        #region Certificate Management
        public List<EmployeeCertificate> GetOverDueCertificates(int days)
        {
            // The cutoff is now plus days. All certificates valid until that point are included,
            // expired ones too. With days = 30, a certificate ending in ten days and one that
            // ended last year are both returned, the later date first. A negative value moves the
            // cutoff into the past.
            DateTime date = DateTime.Now.AddDays(days);
            IOrderedQueryable<EmployeeCertificate> query = context.EmployeeCertificates.Where(i => i.ValidUntil <= date).OrderByDescending(i => i.ValidUntil);
            return Executor.GetList(query);
        }

        public List<string> GetEducationKinds()
        {
            // Distinct runs in the database, and the sort runs afterwards in memory with the
            // default string comparison.
            IQueryable<string> query = context.EmployeeCertificates.Select(x => x.EducationKind).Distinct();
            List<string> result = Executor.GetList(query);
            result.Sort();
            return result;
        }
        #endregion


        #region Employee Certificate Attachment
        public List<EmployeeCertificateAttachment> GetAttachments(EmployeeCertificate certificate)
        {
            IQueryable<EmployeeCertificateAttachment> query = context.EmployeeCertificateAttachments.Where(x => x.Certificate.ID == certificate.ID);
            return Executor.GetList(query);
        }

        /// <summary>
        /// Same upload-then-link pattern as the other AddAttachment overloads, for employee
        /// certificates.
        /// </summary>
        public EmployeeCertificateAttachment AddAttachment(EmployeeCertificate certificate, string fileName)
        {
            FileData fileData = UploadFile(fileName);
            if (fileData != null)
            {
                UploadedFiles.Add(fileData.ID);

                EmployeeCertificateAttachment result = new EmployeeCertificateAttachment();
                result.AddAttachmentData(fileName, fileData.ID, fileData.CRC);
                certificate.Attachments.Add(result);
                return result;
            }
            return null;
        }

        public void DeleteAttachment(EmployeeCertificateAttachment item)
        {
            // Same guard as the other public attachment deletes: items already Deleted or still
            // Added are not touched.
            if (context.Entry<EmployeeCertificateAttachment>(item).State != EntityState.Deleted && context.Entry<EmployeeCertificateAttachment>(item).State != EntityState.Added)
            {
                if (item.GUID != null)
                {
                    FilesToDelete.Add(item.GUID.Value);
                }
                DeleteItem(item, context.EmployeeCertificateAttachments);
            }
        }
        #endregion


        #region Employee ProjectData
        public List<ProjectEmployee> GetProjectEmployees(Employee employee)
        {
            // Project is included so that project names are available.
            IQueryable<ProjectEmployee> query = context.ProjectEmployees.Include(x => x.Project).Where(x => x.Employee.ID == employee.ID);
            return Executor.GetList(query);
        }

        public List<ProjectEmployee> GetProjectEmployees(Company company, Project project)
        {
            // Project rows for one project, limited to employees of the given company. Employee
            // and Project are loaded in the same query.
            IQueryable<ProjectEmployee> query = context.ProjectEmployees.Include(x => x.Employee).Include(x => x.Project).Where(x => x.ProjectID == project.ID && x.Employee.CompanyID == company.ID);
            return Executor.GetList(query);
        }

        public ProjectEmployee AddEmployeeToProject(Employee employee, Project project)
        {
            // An employee can only be added to a project whose company is linked to it. The method
            // looks in the database for that link and creates it through AddCompanyToProject when
            // none is found.
            IQueryable<ProjectCompany> projectCompanyQuery = context.ProjectCompanies.Where(x => x.Company.ID == employee.Company.ID && x.ProjectID == project.ID);
            if(Executor.GetFirstOrDefault(projectCompanyQuery) == null)
            {
                AddCompanyToProject(employee.Company, project);
            }

            // The new ProjectEmployee is added to the context as a pending change.
            ProjectEmployee item = new ProjectEmployee()
            {
                Employee = employee,
                Project = project
            };
            context.ProjectEmployees.Add(item);
            return item;
        }

        public void RemoveEmployeeFromProject(ProjectEmployee item)
        {
            DeleteItem(item, context.ProjectEmployees);
        }
        #endregion


        #region General
        public List<Country> GetCountries()
        {
            IOrderedQueryable<Country> query = context.Countries.OrderBy(i => i.Order);
            return Executor.GetList(query);
        }

        public List<Language> GetLanguages()
        {
            IOrderedQueryable<Language> query = context.Languages.OrderBy(i => i.Order);
            return Executor.GetList(query);
        }

        /// <summary>
        /// Counts the rows for the company ID with a context obtained from connectionManager and
        /// disposed at the end, so only data already in the database is counted. Soft-deleted and
        /// inactive employees are counted as well.
        /// </summary>
        public int CountEmployees(int id)
        {
            ConnectionManager currentConnectionManager = new ConnectionManager(Definitions.Config.GetCurrentConnection());
            using (TALDARENContext context = connectionManager.GetTALDARENContext())
            {
                return context.Employees.Where(x => x.CompanyID == id).Count();
            }
        }
        #endregion

        /// <summary>
        /// Generic helper that the admin delete paths use for any attachment type. Unlike the
        /// public overloads, it checks only for the Added state: attachments not yet saved are
        /// skipped, and all others queue their GUID, if any, and are deleted from the given set.
        /// </summary>
        private void DeleteAttachment<T>(T item, DbSet<T> collection) where T : class, IGeneralFileAttachment
        {
            if (context.Entry<T>(item).State != EntityState.Added)
            {
                if (item.GUID != null)
                {
                    FilesToDelete.Add(item.GUID.Value);
                }
                DeleteItem(item, collection);
            }
        }
    }
}
