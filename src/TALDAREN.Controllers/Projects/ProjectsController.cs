/*
 * Provides the data operations behind project management, built on the shared context, executor
 * and rights checks of GeneralRegionController. Permission methods combine rights with a region,
 * or with the project's own region. Most add methods only create entities and attach them to the
 * context or to a parent collection; removals go through DeleteItem. Nothing is persisted until
 * the base class saves, except in RequestAcknowledgment, the only method here that calls
 * SaveChanges. Monthly performance works in a fixed order: AddPerformanceMonth creates one
 * Performance per project through AddPerformance, and later months copy progress values from the
 * month before.
 */
using System;
using System.Collections.Generic;
using TALDAREN.Controllers;
using TALDAREN.Controllers.Emails;
using TALDAREN.Controllers.Files;
using TALDAREN.Controllers.Configuration;
using TALDAREN.DB;
using TALDAREN.Model;
using TALDAREN.ResX;
using System.Linq;
using System.Data.Entity;

namespace TALDAREN.Controllers.Projects
{
	/// <summary>
	/// Implements the attachment manager for both projects and modifications, which is why
	/// GetAttachments, AddAttachment and DeleteAttachment each exist in a Project and a
	/// Modification overload.
	/// </summary>
	public class ProjectsController : GeneralRegionController, IAttachmentManager<Project, ProjectAttachment>, IDBControllerBase, IAttachmentManager<Model.Modification, ModificationAttachment>
	{
		/// <summary>
		/// Both constructors pass their arguments straight to the base class, which owns the
		/// context, the current user and the rights lookup used throughout.
		/// </summary>
		public ProjectsController(ConnectionManager connectionManager, string userName) : base(connectionManager, userName)
		{}

		public ProjectsController(string userName) : base(userName)
		{}


        #region permissions
        /// <summary>
        /// Grants editing when the user holds either edit right for this region, or the full
        /// projects right without any region.
        /// </summary>
        public bool CanEdit(Region region)
        {
            return HasRight(Rights.ProjectsEdit, region) || HasRight(Rights.ProjectsEditAll, region) || HasRight(Rights.FullRightsProjects);
        }


        /// <summary>
        /// Checks run from cheapest to most expensive, so the project is loaded only when the
        /// global rights and the user's visible-project list do not settle the question.
        /// </summary>
        public bool CanEditItem(int id)
        {
            if (HasRight(Rights.ProjectsEditAll) || HasRight(Rights.FullRightsProjects))
                return true;

            if (HasRight(Rights.ProjectsEdit) && User.VisibleProjects.Any(x => x.ProjectID == id))
                return true;

            // A project that is not found, or that has a region, is decided only by the
            // ProjectsEdit right for that region. A missing project always yields false. A project
            // without a region falls through to the general ProjectsEdit right.
            Project project = GetProject(id);
            if (project == null || project.Region != null)
            {
                if (project != null && HasRight(Rights.ProjectsEdit, project.Region))
                    return true;
                return false;
            }

            return HasRight(Rights.ProjectsEdit);
        }


        public bool CanEditAssignments(Region region)
        {
            return HasRight(Rights.ProjectAssignmentsEdit, region);
        }

        public bool CanEditProjectOptions(Region region)
        {
            return HasRight(Rights.EditCompanyProjectSettings, region);
        }

        public bool CanEditPerformance(Region region)
        {
            return HasRight(Rights.ProjectPerformanceEdit, region);
        }


        public bool CanShowOverview(Region region)
        {
            return HasRight(Rights.ProjectPerformanceOverviewShow, region);
        }


        public bool CanExport(Region region)
        {
            return HasRight(Rights.ProjectPerformanceSheetShow, region);
        }


        /// <summary>
        /// Both conditions must hold. Performance edit rights alone are not enough to edit a whole
        /// month; the region-scoped full projects right is also needed.
        /// </summary>
        public bool CanEditPerformanceMonth(Region region)
        {
            if (CanEditPerformance(region) && HasRight(Rights.FullRightsProjects, region))
                return true;
            return false;
        }

        public bool CanPrint(Region region)
        {
            return HasRight(Rights.ProjectPerformancePrint, region);
        }

        public bool CanCopy(Region region)
        {
            return HasRight(Rights.ProjectsCopy, region);
        }

        /// <summary>
        /// True only when the user is an employee who is project manager on at least one
        /// performance of the latest month. GetMyPerformances returns null when no month exists,
        /// which gives false here.
        /// </summary>
        public bool CanEditAcknowledgment()
        {
            if (User.EmployeeID.HasValue)
            {
                List<Performance> performances = GetMyPerformances();
                return performances != null && performances.Count > 0;
            }
            return false;
        }
        #endregion
        /// <summary>
        /// Eager-loads the listed navigation properties for the given projects in one query. The
        /// returned list is not kept. The related data reaches the passed items only when they are
        /// tracked by this same context, which attaches the loaded rows to them.
        /// </summary>
        public void LoadProjectDetails(List<Project> items)
        {
            // Returns early on null or empty input, so no query with an empty ID list is run.
            if (items == null || items.Count() == 0)
                return;
            List<int> ids = items.ConvertAll(x => x.ID);
            IQueryable<Project> query = context.Projects
                .Include(x => x.Attachments)
                .Include(x => x.Contract)
                .Include(x => x.ContractingPointsOfContact)
                .Include(x => x.Country)
                .Include(x => x.Currencies)
                .Include(x => x.Region)
                .Include(x => x.WBSItems)
                .Include(x => x.Modifications)
                .Include(x => x.ProjectCompanies)
                .Include(x => x.ProjectEmployees)
                .Include(x => x.ProjectManager)
                .Include(x => x.Status)
                .Include(x => x.TechnicalPointsOfContact)
                .Include(x => x.Warranty)
                .Where(x => ids.Contains(x.ID));
            Executor.GetList(query);
        }


        /// <summary>
        /// Loads the drawing, report, meeting and photo side of the given projects. Deeper
        /// collections of daily reports and deficiencies are then loaded entry by entry.
        /// </summary>
        public void LoadAllProjectDetails(List<Project> items)
        {
            if (items == null || items.Count() == 0)
                return;
            List<int> ids = items.ConvertAll(x => x.ID);
            IQueryable<Project> query = context.Projects
                .Include(x => x.DailyReports)
                .Include(x => x.Deficiencies)
                .Include(x => x.DrawingDesigners)
                .Include(x => x.DrawingCustomAttributes)
                .Include(x => x.DesignPhases)
                .Include(x => x.DesignStates)
                .Include(x => x.DrawingKinds)
                .Include(x => x.Drawings.Select(y => y.Versions))
                .Include(x => x.MeetingTypes.Select(y => y.Meetings))
                .Include(x => x.Photos)
                .Where(x => ids.Contains(x.ID));
            List<Project> loadedProjects = Executor.GetList(query);
            // Each daily report gets six load calls and each deficiency three. For example, a
            // project with 10 reports and 4 deficiencies issues 60 + 12 load calls after the main
            // query.
            foreach (Project project in loadedProjects)
            {
                foreach (DailyReport daily in project.DailyReports)
                {
                    context.Entry(daily).LoadCollectionIfNotLoaded(x => x.MachineOperations);
                    context.Entry(daily).LoadCollectionIfNotLoaded(x => x.MaterialDeliveries);
                    context.Entry(daily).LoadCollectionIfNotLoaded(x => x.Workers);
					context.Entry(daily).LoadCollectionIfNotLoaded(x => x.WorkItems);
					context.Entry(daily).LoadCollectionIfNotLoaded(x => x.Distortions);
					context.Entry(daily).LoadCollectionIfNotLoaded(x => x.Instructions);
				}
                foreach (Deficiency def in project.Deficiencies)
                {
                    context.Entry(def).LoadCollectionIfNotLoaded(x => x.Causers);
                    context.Entry(def).LoadReferenceIfNotLoaded(x => x.DeficiencyType);
                    context.Entry(def).LoadReferenceIfNotLoaded(x => x.Status);
                }
            }
        }


        /// <summary>
        /// Creates a project with placeholder number "0000", zero progress and localized default
        /// captions, and registers it with the context so it is inserted on the next save. IsNew =
        /// true is what makes AddPerformanceMonth pick the project up even when it had no
        /// performance the month before.
        /// </summary>
        public Project AddProject()
        {
            Project project = new Project()
            {
                ProjectNumber = "0000",
                WBSName = TALDAREN.ResX.TALDAREN.ProjectStructure,
                LocationName = TALDAREN.ResX.TALDAREN.Location,
                PercentComplete = 0,
                IsNew = true,
                InArchive = false,
                DrawingKindsName = TALDAREN.ResX.TALDAREN.DrawingKinds,
                DrawingTypesName = TALDAREN.ResX.TALDAREN.DrawingTypes,
                DesignPhasesName = TALDAREN.ResX.TALDAREN.DesignPhases,
                DesignStatesName = TALDAREN.ResX.TALDAREN.DesignStates,
                DrawingCustomAttributesName = TALDAREN.ResX.TALDAREN.Custom,
            };

            context.Projects.Add(project);
            return project;
		}
		

        /// <summary>
        /// Removes the project row itself, unlike DeleteProject, which only flags it.
        /// </summary>
        public void AdminDeleteProject(Project project)
        {
            DeleteItem(project, context.Projects);
        }

        /// <summary>
        /// Soft delete. The row stays and is marked Deleted with reason, time and, if known, the
        /// deleting employee's name. Queries in AddPerformanceMonth then skip it because they
        /// filter on Deleted != true.
        /// </summary>
        public void DeleteProject(Project project, string reason)
        {
            project.Deleted = true;
            project.ReasonDeleted = reason;
            project.DateDeleted = DateTime.Now;

            // The deleting user's name is recorded only when the user is linked to an employee;
            // otherwise UserDeleted is left unchanged.
            if (User.Employee != null)
                project.UserDeleted = User.Employee.Name;

            // Users whose current project is this one lose that selection, so GetMyProject returns
            // null for them afterwards.
            foreach (User user in context.Users.Include(x => x.Project).Where(x => x.ProjectID == project.ID))
                user.Project = null;

            // The visible-project links are materialized with ToList before removal, so the
            // removals do not run while the query is still being read.
            foreach (VisibleProject visibleProject in context.VisibleProjects.Where(x => x.ProjectID == project.ID).ToList())
                context.VisibleProjects.Remove(visibleProject);
        }



        /// <summary>
        /// Builds a new project through AddProject, then copies fields onto it. Referenced entities
        /// such as Contract, Country, ProjectManager, Region and Status are shared, not duplicated.
        /// The listed child collections are recreated as new entities. Modifications, warranties,
        /// companies, employees and the drawing data are not copied. The source's collections must
        /// be loaded; LoadProjectDetails includes all the ones used here except Machines.
        /// </summary>
        public Project CopyProject(Project project)
        {
            Project newProject = AddProject();

            newProject.ActualEndDate = project.ActualEndDate;
            newProject.ActualStartDate = project.ActualStartDate;
            newProject.Address1 = project.Address1;
            newProject.Address2 = project.Address2;
            newProject.Address3 = project.Address3;
            // Each attachment becomes a new row. Its stored file is duplicated through CopyFile
            // under a new GUID. Because of this, deleting either attachment later, which queues
            // its own GUID in FilesToDelete, leaves the other's file in place.
            foreach (ProjectAttachment attachment in project.Attachments)
            {
                ProjectAttachment attachment2 = new ProjectAttachment();
                context.ProjectAttachments.Add(attachment2);
                newProject.Attachments.Add(attachment2);
                attachment2.Description = attachment.Description;
                attachment2.FileDate = attachment.FileDate;
                attachment2.FileName = attachment.FileName;
                attachment2.FileSize = attachment.FileSize;
                if (attachment.GUID.HasValue)
                    attachment2.GUID = CopyFile(attachment.GUID.Value);
            }
            newProject.AwardDate = project.AwardDate;
            newProject.Comments = project.Comments;
            newProject.Contract = project.Contract;
            foreach (ProjectContractingPointOfContact item in project.ContractingPointsOfContact)
            {
                ProjectContractingPointOfContact item2 = new ProjectContractingPointOfContact()
                {
                    Employee = item.Employee,
                    Description = item.Description,
                };
                newProject.ContractingPointsOfContact.Add(item2);
            }
            newProject.ContractualEndDate = project.ContractualEndDate;
            newProject.ContractualStartDate = project.ContractualStartDate;
            newProject.CostAccount = project.CostAccount;
            newProject.Country = project.Country;
            newProject.Description = project.Description;
            newProject.Fax = project.Fax;
            foreach (WBSItem item in project.WBSItems)
            {
                WBSItem item2 = new WBSItem()
                {
                    Name = item.Name
                };
                newProject.WBSItems.Add(item2);
            }
            newProject.IsJointVenture = project.IsJointVenture;
            newProject.LocationName = project.LocationName;
            newProject.WBSName = project.WBSName;
            foreach (Machine item in project.Machines)
            {
                Machine item2 = new Machine()
                {
                    Name = item.Name,
                };
                newProject.Machines.Add(item2);
            }
            // A null name stays null on the copy; otherwise the localized copy word is appended in
            // parentheses, for example "Site A" becomes "Site A (" + copy word + ")".
            if (project.Name != null)
                newProject.Name = project.Name + " (" + TALDAREN.ResX.TALDAREN.Copy + ")";
            newProject.Phone = project.Phone;
            newProject.ProjectManager = project.ProjectManager;
            foreach (Currency item in project.Currencies)
            {
                Currency item2 = new Currency()
                {
                    Factor = item.Factor,
                };
                newProject.Currencies.Add(item2);
            }
            // Overwrites the "0000" placeholder set by AddProject, so the copy carries the same
            // project number as the source.
            newProject.ProjectNumber = project.ProjectNumber;
            newProject.Region = project.Region;
            newProject.Status = project.Status;
            newProject.Street = project.Street;
            newProject.SolicitationNumber = project.SolicitationNumber;
            foreach (ProjectTechnicalPointOfContact item in project.TechnicalPointsOfContact)
            {
                ProjectTechnicalPointOfContact item2 = new ProjectTechnicalPointOfContact()
                {
                    Employee = item.Employee,
                    Description = item.Description,
                };
                newProject.TechnicalPointsOfContact.Add(item2);
            }
            newProject.Town = project.Town;
            newProject.Zip = project.Zip;

            return newProject;
        }


        /// <summary>
        /// Returns null when there is no user or the user has no current project selected.
        /// </summary>
        public Project GetMyProject()
        {
            if (User == null || !User.ProjectID.HasValue)
                return null;
            return GetProject(User.ProjectID.Value);
        }


        public List<Contract> GetContracts()
        {
            IQueryable<Contract> query = context.Contracts.OrderBy(x => x.Number);
            return Executor.GetList(query);
        }


        public Contract GetContract(int id)
        {
            IQueryable<Contract> query = context.Contracts.Where(x => x.ID == id);
            return Executor.GetFirstOrDefault(query);
        }


        public Contract AddContract()
        {
            Contract contract = new Contract();

            context.Contracts.Add(contract);

            return contract;
		}
		

        /// <summary>
        /// Projects using the contract are unlinked first, so they remain with no contract instead
        /// of being affected by the contract's removal. The Projects collection must be available
        /// on the passed contract.
        /// </summary>
        public void DeleteContract(Contract item)
        {
            item.Projects.ToList().ForEach(x => x.Contract = null);
            DeleteItem(item, context.Contracts);
        }


        public List<Model.Modification> GetModifications(Project project)
        {
            IQueryable<Model.Modification> query = context.Modifications.Where(x => x.Project.ID == project.ID);
            return Executor.GetList(query);
        }

        /// <summary>
        /// The modification is linked on both sides and is not added to a set directly. It is
        /// inserted through the project's Modifications collection, so it is saved only if the
        /// project is tracked by this context.
        /// </summary>
        public Model.Modification AddModification(Project project)
        {
            Model.Modification modification = new Model.Modification()
            {
                Project = project,
            };

            project.Modifications.Add(modification);
            return modification;
        }

        public void DeleteModification(Model.Modification item)
        {
            DeleteItem(item, context.Modifications);
        }


        #region Attachments
        public List<ModificationAttachment> GetAttachments(Model.Modification item)
        {
            IQueryable<ModificationAttachment> query = context.ModificationAttachments.Where(x => x.Modification.ID == item.ID);
            return Executor.GetList(query);
        }


        /// <summary>
        /// UploadFile returns null when the file cannot be stored; then no attachment is created
        /// and null is returned. On success, the new file ID is recorded in UploadedFiles before
        /// the attachment is built from its name, ID and CRC.
        /// </summary>
        public ModificationAttachment AddAttachment(Model.Modification item, string fileName)
        {
            FileData fileData = UploadFile(fileName);
            if (fileData != null)
            {
                UploadedFiles.Add(fileData.ID);
                ModificationAttachment attachment = new ModificationAttachment();
                attachment.AddAttachmentData(fileName, fileData.ID, fileData.CRC);

                item.Attachments.Add(attachment);
                return attachment;
            }
            return null;
        }


        /// <summary>
        /// Attachments already marked deleted or not tracked are skipped entirely. Neither their
        /// file GUID is queued in FilesToDelete nor is DeleteItem applied to them.
        /// </summary>
        public void DeleteAttachment(ModificationAttachment item)
        {
            if (context.Entry(item).State != EntityState.Deleted && context.Entry(item).State != EntityState.Detached)
            {
                if (item.GUID.HasValue)
                    FilesToDelete.Add(item.GUID.Value);
                DeleteItem(item, context.ModificationAttachments);
            }
        }
        #endregion
        public List<Currency> GetProjectCurrencies(Project project)
        {
            IQueryable<Currency> query = context.Currencies.Where(x => x.ProjectID == project.ID);
            return Executor.GetList(query);
        }
        /// <summary>
        /// The currency starts empty and is inserted only through the project's Currencies
        /// collection.
        /// </summary>
        public Currency AddProjectCurrency(Project project)
        {
            Currency currency = new Currency();
            project.Currencies.Add(currency);
            return currency;
        }

        public void DeleteProjectCurrency(Currency item)
        {
            DeleteItem(item, context.Currencies);
        }
        /// <summary>
        /// Unlike the other getters, a null project gives an empty list instead of a query.
        /// </summary>
        public List<Warranty> GetWarranties(Project project)
        {
            if (project == null)
                return new List<Warranty>();
            IQueryable<Warranty> query = context.Warranties.Where(x => x.Project.ID == project.ID);
            return Executor.GetList(query);
        }

        public Warranty AddWarranty(Project project)
        {
            Warranty warranty = new Warranty() { };
            project.Warranty.Add(warranty);
            return warranty;
		}
		

        public void DeleteWarranty(Warranty item)
        {
            DeleteItem(item, context.Warranties);
        }

        #region Contracting POCs
        public List<ProjectContractingPointOfContact> GetContractingPOCs(Project project)
        {
            IQueryable<ProjectContractingPointOfContact> query = context.ProjectContractingPointsOfContact.Where(x => x.Project.ID == project.ID);
            return Executor.GetList(query);
        }


        /// <summary>
        /// This overload links only a company. The employee overload below also fills Company from
        /// the employee's own company, so employee is required to be non-null there.
        /// </summary>
        public ProjectContractingPointOfContact AddContractingPOC(Project project, Company company)
        {
            ProjectContractingPointOfContact contractingPOC = new ProjectContractingPointOfContact()
            {
                Company = company
            };

            project.ContractingPointsOfContact.Add(contractingPOC);
            return contractingPOC;
        }

        public ProjectContractingPointOfContact AddContractingPOC(Project project, Employee employee)
        {
            ProjectContractingPointOfContact contractingPOC = new ProjectContractingPointOfContact()
            {
                Employee = employee,
                Company = employee.Company,
            };

            project.ContractingPointsOfContact.Add(contractingPOC);
            return contractingPOC;
        }

        public void DeleteContractingPOC(ProjectContractingPointOfContact item)
        {
            DeleteItem(item, context.ProjectContractingPointsOfContact);
        }
        #endregion


        #region Technical POCs
        public List<ProjectTechnicalPointOfContact> GetTechnicalPOCs(Project project)
        {
            IQueryable<ProjectTechnicalPointOfContact> query = context.ProjectTechnicalPointsOfContact.Where(x => x.Project.ID == project.ID);
            return Executor.GetList(query);
        }


        /// <summary>
        /// Same pattern as the contracting contacts: company-only here, and employee plus that
        /// employee's company in the next overload.
        /// </summary>
        public ProjectTechnicalPointOfContact AddTechnicalPOC(Project project, Company company)
        {
            ProjectTechnicalPointOfContact technicalPOC = new ProjectTechnicalPointOfContact()
            {
                Company = company
            };

            project.TechnicalPointsOfContact.Add(technicalPOC);
            return technicalPOC;
        }

        public ProjectTechnicalPointOfContact AddTechnicalPOC(Project project, Employee employee)
        {
            ProjectTechnicalPointOfContact technicalPOC = new ProjectTechnicalPointOfContact()
            {
                Employee = employee,
                Company = employee.Company
            };

            project.TechnicalPointsOfContact.Add(technicalPOC);
            return technicalPOC;
        }

        public void DeleteTechnicalPOC(ProjectTechnicalPointOfContact item)
        {
            DeleteItem(item, context.ProjectTechnicalPointsOfContact);
        }
        #endregion


        #region Attachments
        public List<ProjectAttachment> GetAttachments(Project project)
        {
            IQueryable<ProjectAttachment> query = context.ProjectAttachments.Where(x => x.Project.ID == project.ID);
            return Executor.GetList(query);
        }


        public ProjectAttachment AddAttachment(Project project, string fileName)
        {
            FileData fileData = UploadFile(fileName);
            if (fileData != null)
            {
                UploadedFiles.Add(fileData.ID);
                ProjectAttachment attachment = new ProjectAttachment();
                attachment.AddAttachmentData(fileName, fileData.ID, fileData.CRC);

                project.Attachments.Add(attachment);
                return attachment;
            }
            return null;
        }


        public void DeleteAttachment(ProjectAttachment item)
        {
            if (context.Entry(item).State != EntityState.Deleted && context.Entry(item).State != EntityState.Detached)
            {
                if (item.GUID.HasValue)
                    FilesToDelete.Add(item.GUID.Value);
                DeleteItem(item, context.ProjectAttachments);
            }
        }
        #endregion


        #region Executing Companies
        /// <summary>
        /// Reads the project-company link rows flagged as executing and returns their companies,
        /// not the link rows.
        /// </summary>
        public List<Company> GetExecutingCompanies(Project project)
        {
            IQueryable<Company> query = context.ProjectCompanies.Where(x => x.IsExecutingCompany == true && x.ProjectID == project.ID).Select(x => x.Company);
            return Executor.GetList(query);
        }

        /// <summary>
        /// Only sets the flag on an existing link, found in the company's loaded ProjectCompanies
        /// collection. If the company is not yet linked to the project, nothing happens;
        /// AddCompanyToProject must run first.
        /// </summary>
        public void AddExecutingCompany(Company company, Project project)
        {
            ProjectCompany projectCompany = company.ProjectCompanies.FirstOrDefault(x => x.ProjectID == project.ID);
            if (projectCompany != null)
                projectCompany.IsExecutingCompany = true;
        }

        /// <summary>
        /// Unlike AddExecutingCompany, the link is looked up with a database query. A missing link
        /// is ignored.
        /// </summary>
        public void DeleteExecutingCompany(Company company, Project project)
        {
            ProjectCompany projectCompany = GetProjectCompany(company, project);
            if (projectCompany != null)
                projectCompany.IsExecutingCompany = false;
        }
        #endregion


        #region Companies in Project
        /// <summary>
        /// A null company returns null and creates nothing. The company's current category is
        /// copied onto the link at this moment. No lookup for an existing link between the same
        /// company and project is made here.
        /// </summary>
        public ProjectCompany AddCompanyToProject(Company company, Project project)
        {
            if (company == null)
                return null;

            ProjectCompany projectCompany = new ProjectCompany
            {
                Project = project,
                Company = company,
                Category = company.Category,
            };

            context.ProjectCompanies.Add(projectCompany);
            return projectCompany;
        }

        public List<ProjectCompany> GetProjectCompanies(Company company)
        {
            IQueryable<ProjectCompany> query = context.ProjectCompanies.Include(x =>x.Project).Where(x => x.Company.ID == company.ID);
            return Executor.GetList(query);
        }

        public ProjectCompany GetProjectCompany(Company company, Project project)
        {
            IQueryable<ProjectCompany> query = context.ProjectCompanies.Where(x => x.CompanyID == company.ID && x.ProjectID == project.ID);
            return Executor.GetFirstOrDefault(query);
        }

        /// <summary>
        /// Includes the company so the ordering by company name and later display need no further
        /// loads.
        /// </summary>
        public List<ProjectCompany> GetProjectCompanies(Project project)
        {
            IQueryable<ProjectCompany> query = context.ProjectCompanies.Include(x => x.Company).Where(x => x.ProjectID == project.ID).OrderBy(x => x.Company.Name);
            return Executor.GetList(query);
        }

        public void RemoveCompanyFromProject(ProjectCompany item)
        {
            DeleteItem(item, context.ProjectCompanies);
        }
        #endregion


        #region Employees on project
        public List<ProjectEmployee> GetProjectEmployees(Project project)
        {
            IQueryable<ProjectEmployee> query = context.ProjectEmployees.Include(x => x.Employee).Where(x => x.ProjectID == project.ID)
                .OrderBy(x => x.Employee.LastName).ThenBy(x => x.Employee.FirstName);
            return Executor.GetList(query);
        }

        public List<ProjectEmployee> GetProjectEmployees(Employee employee)
        {
            IQueryable<ProjectEmployee> query = context.ProjectEmployees.Include(x => x.Project).Where(x => x.Employee.ID == employee.ID)
                .OrderBy(x => x.Employee.LastName).ThenBy(x => x.Employee.FirstName);
            return Executor.GetList(query);
        }

        public List<ProjectEmployee> GetProjectEmployees(Company company, Project project)
        {
            IQueryable<ProjectEmployee> query = context.ProjectEmployees.Include(x => x.Employee).Include(x => x.Project).Where(x => x.ProjectID == project.ID && x.Employee.CompanyID == company.ID)
                .OrderBy(x => x.Employee.LastName).ThenBy(x => x.Employee.FirstName);
            return Executor.GetList(query);
        }

        /// <summary>
        /// Creates the link row directly in the context; there is no check for an existing link of
        /// this employee and project.
        /// </summary>
        public ProjectEmployee AddEmployeeToProject(Employee employee, Project project)
        {
            ProjectEmployee projectEmployee = new ProjectEmployee()
            {
                Employee = employee,
                Project = project
            };

            context.ProjectEmployees.Add(projectEmployee);
            return projectEmployee;
        }

        public void RemoveEmployeeFromProject(ProjectEmployee item)
        {
            DeleteItem(item, context.ProjectEmployees);
        }
        #endregion


        #region Subcontracts
        public Subcontract AddSubcontract(ProjectCompany projectCompany)
        {
            Subcontract subcontract = new Subcontract();
            projectCompany.Subcontracts.Add(subcontract);
            return subcontract;
        }

        /// <summary>
        /// The subcontract is taken out of its parent's collection before DeleteItem.
        /// ProjectCompany must be loaded and non-null.
        /// </summary>
        public void RemoveSubcontract(Subcontract item)
        {
            item.ProjectCompany.Subcontracts.Remove(item);
            DeleteItem(item, context.Subcontracts);
        }

        /// <summary>
        /// Lists only employees of the company who are neither inactive nor deleted.
        /// </summary>
        public List<Employee> GetEmployees(Company company)
        {
            IQueryable<Employee> query = context.Employees.Where(x => x.Inactive == false && x.Deleted == false && x.Company.ID == company.ID);
            return Executor.GetList(query);
        }
        #endregion


        #region Performance
        public List<PerformanceMonth> GetPerformanceMonths()
        {
            IQueryable<PerformanceMonth> query = context.PerformanceMonths.OrderBy(x => x.Month);
            return Executor.GetList(query);
        }

        public PerformanceMonth GetPerformanceMonth(int id)
        {
            IQueryable<PerformanceMonth> query = context.PerformanceMonths.Where(x => x.ID == id);
            return Executor.GetFirstOrDefault(query);
        }


        /// <summary>
        /// Latest month by date, with its performances included. RequestAcknowledgment iterates
        /// those performances directly. Returns null when no month exists yet.
        /// </summary>
        public PerformanceMonth GetLastPerformanceMonth()
        {
            IQueryable<PerformanceMonth> query = context.PerformanceMonths.Include(x => x.Performance).OrderByDescending(x => x.Month);
            return Executor.GetFirstOrDefault(query);
        }


        /// <summary>
        /// Returns the existing month when one already starts on the first of the given year and
        /// month, so repeated calls do not duplicate it. An invalid month number such as 13 makes
        /// the DateTime constructor throw before any query.
        /// </summary>
        public PerformanceMonth AddPerformanceMonth(int year, int month)
        {
            DateTime dateTime = new DateTime(year, month, 1);
            PerformanceMonth performanceMonth = context.PerformanceMonths.FirstOrDefault(x => x.Month == dateTime);
            if (performanceMonth != null)
                return performanceMonth;
            performanceMonth = new PerformanceMonth()
            {
                Month = new DateTime(year, month, 1),
            };

            context.PerformanceMonths.Add(performanceMonth);

            // The previous month comes from AddMonths(-1), so month 1 of a year maps to month 12
            // of the year before.
            DateTime lastMonth = new DateTime(year, month, 1);
            lastMonth = lastMonth.AddMonths(-1);
            PerformanceMonth lastPerformanceMonth = context.PerformanceMonths.Where(x => x.Month == lastMonth).FirstOrDefault();
            // With no previous month, every non-deleted project gets a performance. Otherwise, the
            // seed is the set of projects that had a performance last month, plus non-deleted
            // projects still flagged IsNew.
            if (lastPerformanceMonth == null)
            {
                IQueryable<Project> query = context.Projects.Where(x => x.Deleted != true);

                List<Project> projects = Executor.GetList(query);
                foreach (Project p in projects)
                    AddPerformance(performanceMonth, p);
            }
            else
            {
                // AddPerformance clears IsNew only in memory. The query at 741 filters on stored
                // values, so a project that had a performance last month and is still stored as
                // new would be returned again. The done list keeps it from getting a second row.
                List<int> done = new List<int>();
                IQueryable<Performance> query = context.Performances.Where(x => x.Month.Month == lastMonth);
                foreach (Performance perf in Executor.GetList(query))
                {
                    if (perf.ProjectID.HasValue)
                    {
                        // A project is carried over whenever GetProject finds it. The Deleted
                        // filter used in the other two queries is not applied on this path.
                        Project project = GetProject(perf.ProjectID.Value);
                        if (project != null)
                        {
                            AddPerformance(performanceMonth, project);
                            done.Add(project.ID);
                        }
                    }
                }
                IQueryable<Project> query2 = context.Projects.Where(x => x.Deleted != true && x.IsNew == true);
                List<Project> projects = Executor.GetList(query2);
                foreach (Project p in projects)
                {
                    if (!done.Contains(p.ID))
                        AddPerformance(performanceMonth, p);
                }
            }
            return performanceMonth;
        }


        /// <summary>
        /// Child performances are deleted through a ToList copy, so the month's collection is not
        /// changed while it is being enumerated. The month itself is deleted last.
        /// </summary>
        public void DeletePerformanceMonth(PerformanceMonth item)
        {
            item.Performance.ToList().ForEach(x => DeletePerformance(x));
            DeleteItem(item, context.PerformanceMonths);
        }


        /// <summary>
        /// Users with full rights see every performance of the month. Others see only rows whose
        /// stored region name matches a region of one of their roles. For example, roles in North,
        /// North and South give the name list North, South. A user with no regional role gets an
        /// empty list.
        /// </summary>
        public List<Performance> GetPerformances(PerformanceMonth month)
        {
            if (HasRight(Rights.FullRightsProjects))
            {
                IQueryable<Performance> query = context.Performances.Where(x => x.MonthID == month.ID).OrderBy(x => x.Contract).ThenBy(x => x.SolicitationNumber);
                return Executor.GetList(query);
            }
            else
            {
                List<string> regions = new List<string>();
                foreach (Role r in User.GeneralRoles)
                    if ((r.Region != null) && (!regions.Contains(r.Region.Name)))
                        regions.Add(r.Region.Name);
                IQueryable<Performance> query = context.Performances.Where(x => x.MonthID == month.ID && regions.Contains(x.Region)).OrderBy(x => x.Contract).ThenBy(x => x.SolicitationNumber);
                return Executor.GetList(query);
            }
        }


        /// <summary>
        /// Same region filtering as the month overload, keyed by project instead of month.
        /// </summary>
        public List<Performance> GetPerformances(int projectID)
        {
            if (HasRight(Rights.FullRightsProjects))
            {
                IQueryable<Performance> query = context.Performances.Where(x => x.ProjectID == projectID).OrderBy(x => x.Month.Month).ThenBy(x => x.Contract).ThenBy(x => x.SolicitationNumber);
                return Executor.GetList(query);
            }
            else
            {
                List<string> regions = new List<string>();
                foreach (Role r in User.GeneralRoles)
                    if ((r.Region != null) && (!regions.Contains(r.Region.Name)))
                        regions.Add(r.Region.Name);
                IQueryable<Performance> query = context.Performances.Where(x => x.ProjectID == projectID && regions.Contains(x.Region)).OrderBy(x => x.Contract).ThenBy(x => x.SolicitationNumber);
                return Executor.GetList(query);
            }
        }


        /// <summary>
        /// Returns the latest month's rows where the user is project manager. The result is null,
        /// not an empty list, when there is no month or the user is not an employee.
        /// </summary>
        public List<Performance> GetMyPerformances()
        {
            PerformanceMonth month = GetLastPerformanceMonth();
            if (month == null || !User.EmployeeID.HasValue)
                return null;
            IQueryable<Performance> query = context.Performances.Where(x => x.MonthID == month.ID && x.ProjectManagerID == User.EmployeeID).OrderBy(x => x.Contract).ThenBy(x => x.SolicitationNumber);
            return Executor.GetList(query);
        }


        /// <summary>
        /// Snapshots the project's current values into a new row of the month, so later project
        /// edits do not change it until UpdatePerformance runs. Percent complete, comments and last
        /// month's amount come from the same project's row of the previous month. Without such a
        /// row, progress starts at 0.
        /// </summary>
        public Performance AddPerformance(PerformanceMonth month, Project project)
        {
            Performance performance = new Performance()
            {
                AwardDate = project.AwardDate,
            };

            if (project.Contract != null)
                performance.Contract = project.Contract.Name;
            performance.CostAccount = project.CostAccount;
            performance.EndDate = project.TotalEndDate;
            performance.ModificationsAmount = project.ModificationsAmount;

            // Rebuilt from the month's own date. Months created by AddPerformanceMonth always fall
            // on day 1, so the previous-month lookup matches the stored month.
            DateTime lastMonth = new DateTime(month.Month.Year, month.Month.Month, month.Month.Day);
            lastMonth = lastMonth.AddMonths(-1);
            IQueryable<Performance> query = context.Performances.Where(x => x.Month.Month == lastMonth && x.ProjectID == project.ID);

            Performance lastPerformance = Executor.GetFirstOrDefault(query);
            if (lastPerformance != null)
            {
                performance.PercentComplete = lastPerformance.PercentComplete;
                performance.Comments = lastPerformance.Comments;
                performance.LastPerformance = lastPerformance.PerformanceAmount;
            }
            else
            {
                performance.PercentComplete = 0;
            }

            performance.ProjectAmount = project.Amount;
            performance.ProjectID = project.ID;
            performance.ProjectName = project.Name;
            performance.ProjectNumber = project.ProjectNumber;

            performance.StartDate = project.ContractualStartDate;

            if (project.ProjectManager != null)
            {
                performance.ProjectManager = project.ProjectManager.Name;
                performance.ProjectManagerID = project.ProjectManagerID;
            }

            performance.SolicitationNumber = project.SolicitationNumber;
            if (project.Region != null)
                performance.Region = project.Region.Name;
            if (project.Status != null)
                performance.Status = project.Status.Name;


            // Added through the month's collection, so the month must be tracked for the row to be
            // saved.
            month.Performance.Add(performance);

            performance.Verified = true;

            // Clears the new flag, so in the following month the project is carried over via its
            // performance rather than as a new project.
            project.IsNew = false;

            return performance;
        }


        /// <summary>
        /// Refreshes the snapshot fields from the project without touching PercentComplete,
        /// Comments, LastPerformance or Verified. Missing references clear the matching fields
        /// here, including the project manager, whereas AddPerformance leaves them unset. Rows with
        /// no project ID, or whose project no longer exists, are left unchanged.
        /// </summary>
        public void UpdatePerformance(Performance performance)
        {
            if (!performance.ProjectID.HasValue)
                return;
            IQueryable<Project> query = context.Projects.Where(x => x.ID == performance.ProjectID);
            Project project = Executor.GetFirstOrDefault(query);
            if (project == null)
                return;

            performance.AwardDate = project.AwardDate;
            performance.Contract = project.Contract?.Name;
            performance.CostAccount = project.CostAccount;
            performance.EndDate = project.TotalEndDate;
            performance.ModificationsAmount = project.ModificationsAmount;

            performance.ProjectAmount = project.Amount;
            performance.ProjectID = project.ID;
            performance.ProjectName = project.Name;
            performance.ProjectNumber = project.ProjectNumber;

            performance.StartDate = project.ContractualStartDate;
            performance.Status = project.Status?.Name;
            performance.Region = project.Region?.Name;
            if (project.ProjectManager != null)
            {
                performance.ProjectManager = project.ProjectManager.Name;
                performance.ProjectManagerID = project.ProjectManagerID;
            }
            else
            {
                performance.ProjectManager = null;
                performance.ProjectManagerID = null;
            }

            performance.SolicitationNumber = project.SolicitationNumber;
        }


        public void DeletePerformance(Performance item)
        {
            DeleteItem(item, context.Performances);
        }

        public void RequestAcknowledgment(DateTime dueDate, string text, bool sendMail)
        {
            PerformanceMonth month = GetLastPerformanceMonth();
            if (month != null)
            {
                List<int> projectManagerIDs = new List<int>();
                foreach (Performance performance in month.Performance)
                {
                    if (performance.ProjectManagerID.HasValue)
                    {
                        if (!projectManagerIDs.Contains(performance.ProjectManagerID.Value))
                            projectManagerIDs.Add(performance.ProjectManagerID.Value);
                    }
                    performance.Verified = false;
                }

                foreach (int id in projectManagerIDs)
                {
                    Employee employee = GetEmployee(id);
                    Employee me = null;

                    if (User.EmployeeID.HasValue)
                        me = GetEmployee(User.EmployeeID.Value);

                    if (employee != null)
                    {
                        TodoItem todoItem = new TodoItem()
                        {
                            Responsible = employee,
                            Reminder = true,
                            DueDate = dueDate,
                            ItemSourceID = month.ID,
                            Description = text,
                            Module = ModuleType.ProjectPerformance.ToString()
                        };

                        if (me != null)
                            todoItem.CreatorID = me.ID;

                        context.TodoItems.Add(todoItem);

                        string from = me?.Email;

                        // When a connection configuration exists, its EmailAddress becomes the
                        // sender address.
                        DatabaseConnection connection = Configuration.Definitions.Config.GetCurrentConnection();
                        if (connection != null)
                        {
                            from = connection.EmailAddress;
                            if (sendMail)
                            {
                                SMTPManager manager = new SMTPManager(connection);
                                // SMTP errors are routed to OnDataError instead of being thrown
                                // out of the loop.
                                manager.Error += (sender, args) => OnDataError(args.GetException());
                                if (manager.CanTrySendMail && me != null && (me.Email != null) && (employee.Email != null))
                                {
                                    EmailConfig email = new EmailConfig()
                                    {
                                        From = from,
                                        FromName = me.Name,
                                        To = new string[] { employee.Email },
                                        Subject = TALDAREN.ResX.TALDAREN.MailFromTALDAREN,
                                        Body = text,
                                        BodyIsHTML = false,
                                    };

                                    manager.SendMail(email);
                                }
                            }
                        }
                    }
                }
                SaveChanges();
            }
        }
        #endregion

        #region Performance
        /// <summary>
        /// Maps each month date to the project's performance amount, ordered by month in the query.
        /// Returns an empty dictionary when the performance has no project. Dictionary.Add throws
        /// if two of the project's rows share the same month.
        /// </summary>
        public Dictionary<DateTime, decimal> GetTrendAnalysisPerformance(Performance performance)
        {
            Dictionary<DateTime, decimal> values = new Dictionary<DateTime, decimal>();
            if (performance.ProjectID.HasValue)
            {
                IQueryable<Performance> query = context.Performances.Where(i => i.ProjectID == performance.ProjectID.Value).OrderBy(i => i.Month.Month);
                List<Performance> performances = Executor.GetList(query);
                if (performances != null)
                {
                    foreach (Performance per in performances)
                    {
                        values.Add(per.Month.Month, per.PerformanceAmount);
                    }
                }
            }
            return values;
        }


        /// <summary>
        /// Same month-keyed series as above, using CurrentPerformance instead of PerformanceAmount.
        /// </summary>
        public Dictionary<DateTime, decimal> GetTrendAnalysisCurrentPerformance(Performance performance)
        {
            Dictionary<DateTime, decimal> values = new Dictionary<DateTime, decimal>();
            if (performance.ProjectID.HasValue)
            {
                IQueryable<Performance> query = context.Performances.Where(i => i.ProjectID == performance.ProjectID.Value).OrderBy(i => i.Month.Month);
                List<Performance> performances = Executor.GetList(query);
                if (performances != null)
                {
                    foreach (Performance per in performances)
                    {
                        values.Add(per.Month.Month, per.CurrentPerformance);
                    }
                }
            }
            return values;
        }
        #endregion


        #region ProjectStatus
        /// <summary>
        /// Lookup lists such as statuses, countries, categories and contract statuses are returned
        /// sorted by their Order column.
        /// </summary>
        public List<ProjectStatus> GetProjectStatuses()
        {
            IQueryable<ProjectStatus> query = context.ProjectStatuses.OrderBy(i => i.Order);
            return Executor.GetList(query);
        }
        #endregion


        #region Countries
        public List<Country> GetCountries()
        {
            IQueryable<Country> query = context.Countries.OrderBy(i => i.Order);
            return Executor.GetList(query);
        }
        #endregion


        #region Regions
        /// <summary>
        /// Without a user, the result is an empty list. Full rights return all regions by Order.
        /// Otherwise, the regions of the user's roles are fetched one by one, skipping IDs that are
        /// not found and regions already in the list.
        /// </summary>
        public List<Region> GetRegions()
        {
            if (User != null)
            {
                if (HasRight(Rights.FullRightsProjects))
                {
                    IQueryable<Region> query = context.Regions.OrderBy(i => i.Order);
                    return Executor.GetList(query);
                }
                else
                {
                    List<Region> regions = new List<Region>();
                    IEnumerable<int> ids = User.GeneralRoles.Where(x => x.Region != null).Select(x => x.Region.ID);
                    foreach (int id in ids)
                    {
                        Region region = GetRegion(id);
                        if (region != null)
                        {
                            if (!regions.Contains(region))
                                regions.Add(region);
                        }
                    }
                    // This branch sorts with Region's default comparer, not by the Order column
                    // used in the full-rights branch.
                    regions.Sort();
                    return regions;
                }
            }
            return new List<Region>();
        }

        /// <summary>
        /// Single-region lookup used only by GetRegions. Returns null for an unknown ID.
        /// </summary>
        private Region GetRegion(int id)
        {
            IQueryable<Region> query = context.Regions.Where(i => i.ID == id);
            return Executor.GetFirstOrDefault(query);
        }
        #endregion


        #region CompanyCategories
        public List<CompanyCategory> GetCompanyCategories()
        {
            IQueryable<CompanyCategory> query = context.CompanyCategories.OrderBy(x => x.Order);
            return Executor.GetList(query);
        }
        #endregion


        #region ContractStatus
        public List<ContractStatus> GetContractStatuses()
        {
            IQueryable<ContractStatus> query = context.ContractStatuses.OrderBy(i => i.Order);
            return Executor.GetList(query);
        }
        #endregion

    }
}
