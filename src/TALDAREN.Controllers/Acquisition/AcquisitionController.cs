/*
 * Handles acquisition opportunities: it reads them by region, creates, copies and deletes them,
 * turns them into projects, manages their child records, and serves the lookup lists that go with
 * them. Users with the AdminOpportunities right see every opportunity and region. Other users see
 * only the regions named in their GeneralRoles, and opportunities without a region are hidden from
 * them. Every change goes to the context inherited from the base class, either directly or through
 * an opportunity's collections, and no method here saves it. Files are tracked for later handling:
 * uploads and copies go into UploadedFiles and removals go into FilesToDelete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TALDAREN.Model;
using System.Windows;
using System.Data.Entity;
using TALDAREN.Controllers.Configuration;
using TALDAREN.DB;
using TALDAREN.Controllers.Files;
using BELVOVEX.Log;

namespace TALDAREN.Controllers.Acquisition
{
    /// <summary>
    /// Uses the context, User, Executor, HasRight and file helpers inherited from
    /// GeneralRegionController; no fields are declared here.
    /// </summary>
    public class AcquisitionController : GeneralRegionController, IAttachmentManager<Opportunity, OpportunityAttachment>, IDBControllerBase
    {
        #region ctor
        /// <summary>
        /// Both constructors only forward their arguments to the base class.
        /// </summary>
        public AcquisitionController(ConnectionManager connectionManager, String userName) : base(connectionManager, userName)
        {

        }

        public AcquisitionController(String userName)
            : base(userName)
        {

        }
        #endregion // ctor

        /// <summary>
        /// Each Can* check passes a single right and the region to HasRight; the rights differ per
        /// action (edit, items, submission results, print).
        /// </summary>
        public bool CanEdit(Region region)
        {
            return HasRight(Rights.CanEditOpportunities, region);
        }
        /// <summary>
        /// Loads the opportunity through GetOpportunity, so the region filter applies. A non-admin
        /// asking for an opportunity outside their regions gets null back, so the result is false.
        /// </summary>
        public bool CanEditItem(int id)
        {
            var item = GetOpportunity(id);
            // An opportunity with no region skips the right check. Example: an admin loading an
            // opportunity whose Region is null gets true even without CanEditOpportunities,
            // because the || short-circuits.
            return item != null && (item.Region == null || HasRight(Rights.CanEditOpportunities, item.Region));
        }
        public bool CanEditItems(Region region)
        {
            return HasRight(Rights.CanEditOpportunityItems, region);
        }
        public bool CanEditSubmissionResults(Region region)
        {
            return HasRight(Rights.CanEditSubmissionResults, region);
        }
        public bool CanPrint(Region region)
        {
            return HasRight(Rights.CanPrintOpportunities, region);
        }

        /// <summary>
        /// Shorthand for the active, non-archived list.
        /// </summary>
        public List<Opportunity> GetOpportunities()
        {
            return GetOpportunities(false);
        }
        /// <summary>
        /// Returns an empty list when no user is set. showArchive selects either archived or active
        /// opportunities, never both.
        /// </summary>
        public List<Opportunity> GetOpportunities(bool showArchive)
        {
            var result = new List<Opportunity>();

            if (User != null)
            {
                if (HasRight(Rights.AdminOpportunities))
                {
                    // These Includes fill the listed references and collections in the same query,
                    // so reading them later needs no extra round trips.
                    var query = context.Opportunities.
                        Include(x => x.Country).
                        Include(x => x.BuildingTypes).
                        Include(x => x.ContractType).
                        Include(x => x.TenderType).
                        Include(x => x.Region).
                        Include(x => x.ProjectManager).
                        Include(x => x.SubmissionResults).
                        Include(x => x.Status).
                        Where(x => (x.InArchive ==  showArchive));
                    result = Executor.GetList(query);
                }
                else
                {
                    // Non-admins get one query per role that names a region. Roles without a
                    // RegionID contribute nothing.
                    foreach (var role in User.GeneralRoles)
                    {
                        if (role.RegionID != null)
                        {
                            // The lambda captures role, but the query is run within the same
                            // iteration at the next step, so each query uses that iteration's
                            // region.
                            var query = context.Opportunities.
                                Include(x => x.Country).
                                Include(x => x.BuildingTypes).
                                Include(x => x.ContractType).
                                Include(x => x.TenderType).
                                Include(x => x.Region).
                                Include(x => x.ProjectManager).
                                Include(x => x.SubmissionResults).
                                Include(x => x.Status).
                                Where(x => x.InArchive == showArchive && x.RegionID != null && x.RegionID.Value == role.RegionID.Value);
                            foreach (var i in Executor.GetList(query))
                            {
                                // Two roles on the same region return the same opportunities; the
                                // Contains check drops items that an earlier role already added.
                                // Example: roles for regions 3, 3 and 5 yield region 3's
                                // opportunities once, then region 5's.
                                if (!result.Contains(i))
                                {
                                    result.Add(i);
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns null when no user is set, when the ID is unknown, or when a non-admin may not
        /// see the opportunity.
        /// </summary>
        public Opportunity GetOpportunity(int id)
        {
            if (User == null) return null;

            var query = context.Opportunities.
                Include(x => x.Country).
                Include(x => x.BuildingTypes).
                Include(x => x.ContractType).
                Include(x => x.TenderType).
                Include(x => x.Region).
                Include(x => x.ProjectManager).
                Include(x => x.SubmissionResults).
                Include(x => x.Status).
                Where(x => x.ID == id);

            if (!HasRight(Rights.AdminOpportunities))
            {
                // Builds a distinct list of the user's region IDs. Example: roles on regions 3, 3
                // and 5 give [3, 5], which EF turns into an IN filter.
                var regions = new List<int>();
                foreach (var role in User.GeneralRoles)
                {
                    if (role.RegionID != null && !regions.Contains(role.RegionID.Value))
                    {
                        regions.Add(role.RegionID.Value);
                    }
                }
                // Opportunities with a null RegionID are excluded for non-admins, so those users
                // can never load them by ID.
                query = query.Where(x => x.RegionID != null && regions.Contains(x.RegionID.Value));
            }

            return Executor.GetFirstOrDefault(query);
        }
        /// <summary>
        /// Eagerly loads every child collection and reference for the given opportunities.
        /// DeleteOpportunity and MoveOpportunityToProject call it before walking those collections.
        /// </summary>
        public void LoadOpportunityDetails(List<Opportunity> items)
        {
            // Null or empty input returns at once, with no query.
            if (items == null || items.Count() == 0) return;

            // Only the IDs are sent, so one query covers every opportunity passed in.
            var ids = items.ConvertAll(x => x.ID);

            var query = context.Opportunities.
                Include(x => x.Attachments).
                Include(x => x.BuildingTypes).
                Include(x => x.ContractingPointsOfContact).
                Include(x => x.ContractType).
                Include(x => x.TenderType).
                Include(x => x.Country).
                Include(x => x.Region).
                Include(x => x.IdentifiedBy).
                Include(x => x.Items).
                Include(x => x.ProjectManager).
                Include(x => x.Status).
                Include(x => x.SubmissionResults).
                Include(x => x.TechnicalPointsOfContact).                
                Where(x => ids.Contains(x.ID));

            // The returned list is discarded. The call is made only for the loading it performs on
            // the context.
            Executor.GetList(query);
        }

        /// <summary>
        /// Creates an opportunity and adds it to the context without saving it. IdentifiedByID is
        /// filled only when the current user has an Employee; otherwise it keeps its default.
        /// </summary>
        public Opportunity AddOpportunity()
        {
            var opportunity = new Opportunity();
            if (User != null && User.Employee != null)
            {
                opportunity.IdentifiedByID = User.EmployeeID;
            }
            // Uses local time, not UTC.
            opportunity.DateIdentified = DateTime.Now;
            context.Opportunities.Add(opportunity);
            // Looks the status up by the ID of OpportunityStatuses.Identified. If the database has
            // no row with that ID, Status is left null.
            opportunity.Status = GetOpportunityStatus((int)OpportunityStatuses.Identified);
            return opportunity;
        }
        /// <summary>
        /// Removes the opportunity and all its dependants from the context, children first, then
        /// the opportunity itself at the end.
        /// </summary>
        public void DeleteOpportunity(Opportunity item)
        {
            // Loads the collections first so that every child is known before it is removed.
            LoadOpportunityDetails(new List<Opportunity>() { item });

            // Each collection is copied with ToList before the loop, because removing children
            // changes the collection being walked. RemoveBuildingType, for example, takes items
            // out of BuildingTypes directly. Attachments go through DeleteAttachment so that their
            // files are queued in FilesToDelete.
            item.Attachments.ToList().ForEach(x => DeleteAttachment(x));
            // Building types are only unlinked, not deleted, because they are shared catalog rows
            // that other opportunities may also reference.
            item.BuildingTypes.ToList().ForEach(x => RemoveBuildingType(item, x));
            item.ContractingPointsOfContact.ToList().ForEach(x => DeleteContractingPOC(x));
            item.Items.ToList().ForEach(x => DeleteOpportunityActivity(x));
            item.SubmissionResults.ToList().ForEach(x => DeleteSubmissionResult(x));
            item.TechnicalPointsOfContact.ToList().ForEach(x => DeleteTechnicalPOC(x));

            DeleteItem(item, context.Opportunities);
        }

        /// <summary>
        /// Makes an unsaved copy of an opportunity that is already in the context. Before reading
        /// each navigation property, the code loads it if it is not loaded yet, so the copy does
        /// not depend on what the caller loaded.
        /// </summary>
        public Opportunity CopyOpportunity(Opportunity opportunity)
        {
            var newOpportunity = new Opportunity();
            // The copy is added to the context before its fields are set, so the child rows
            // attached below join the same tracked graph.
            context.Opportunities.Add(newOpportunity);
            newOpportunity.Address1 = opportunity.Address1;
            newOpportunity.Address2 = opportunity.Address2;
            newOpportunity.Address3 = opportunity.Address3;

            context.Entry(opportunity).LoadCollectionIfNotLoaded(x => x.Attachments);
            foreach (var item in opportunity.Attachments)
            {
                // Each attachment becomes a new row with the same metadata. The file itself is
                // duplicated only when the source has a GUID; without one, the copy has no file.
                var newItem = new OpportunityAttachment()
                {
                    FileName = item.FileName,
                    Description = item.Description,
                    FileDate = item.FileDate,
                    FileSize = item.FileSize,
                };
                newOpportunity.Attachments.Add(newItem);
                if (item.GUID != null)
                {
                    newItem.GUID = CopyFile(item.GUID.Value);
                }
            }
            newOpportunity.AwardDate = opportunity.AwardDate;
            newOpportunity.AwardedAmount = opportunity.AwardedAmount;
            newOpportunity.AwardedCompany = opportunity.AwardedCompany;
            newOpportunity.BidValidity = opportunity.BidValidity;
            context.Entry(opportunity).LoadCollectionIfNotLoaded(x => x.BuildingTypes);
            // Building types are shared, not cloned: the copy links to the same catalog entities.
            foreach (var item in opportunity.BuildingTypes)
            {
                newOpportunity.BuildingTypes.Add(item);
            }
            newOpportunity.CalculationNumber = opportunity.CalculationNumber;
            newOpportunity.Chance = opportunity.Chance;
            newOpportunity.Client = opportunity.Client;
            newOpportunity.Comments = opportunity.Comments;

            context.Entry(opportunity).LoadReferenceIfNotLoaded(x => x.Country);
            newOpportunity.Country = opportunity.Country;
            context.Entry(opportunity).LoadReferenceIfNotLoaded(x => x.ContractType);
            newOpportunity.ContractType = opportunity.ContractType;

            // DateIdentified and Status are taken from the source, unlike AddOpportunity, which
            // stamps the current time and the Identified status.
            newOpportunity.DateIdentified = opportunity.DateIdentified;
            newOpportunity.Description = opportunity.Description;
            newOpportunity.Estimate = opportunity.Estimate;
            context.Entry(opportunity).LoadReferenceIfNotLoaded(x => x.IdentifiedBy);
            newOpportunity.IdentifiedBy = opportunity.IdentifiedBy;

            context.Entry(opportunity).LoadCollectionIfNotLoaded(x => x.Items);
            foreach (var item in opportunity.Items)
            {
                var newItem = new OpportunityItem();
                newOpportunity.Items.Add(newItem);
                newItem.Description = item.Description;
                newItem.Date = item.Date;
                context.Entry(item).LoadReferenceIfNotLoaded(x => x.Employee);
                newItem.Employee = item.Employee;
                newItem.Location = item.Location;
                newItem.Time = item.Time;
            }
            // A null name stays null. Example: "Harbour Depot" becomes "Harbour Depot (Copy)".
            if (opportunity.Name != null)
            {
                newOpportunity.Name = opportunity.Name + " (Copy)";
            }
            newOpportunity.Offer = opportunity.Offer;
            newOpportunity.PerformanceTime = opportunity.PerformanceTime;

            context.Entry(opportunity).LoadReferenceIfNotLoaded(x => x.ProjectManager);
            newOpportunity.ProjectManager = opportunity.ProjectManager;
            newOpportunity.ProjectStart = opportunity.ProjectStart;
            newOpportunity.ProjectEnd = opportunity.ProjectEnd;

            newOpportunity.ProjectNumber = opportunity.ProjectNumber;
            context.Entry(opportunity).LoadReferenceIfNotLoaded(x => x.Region);
            newOpportunity.Region = opportunity.Region;

            newOpportunity.RequestForProposal = opportunity.RequestForProposal;
            newOpportunity.SolicitationNumber = opportunity.SolicitationNumber;
            context.Entry(opportunity).LoadReferenceIfNotLoaded(x => x.Status);
            newOpportunity.Status = opportunity.Status;
            newOpportunity.Street = opportunity.Street;

            newOpportunity.SubmissionDate = opportunity.SubmissionDate;
            context.Entry(opportunity).LoadCollectionIfNotLoaded(x => x.SubmissionResults);
            foreach (var item in opportunity.SubmissionResults)
            {
                // Submission results are cloned field by field as new rows.
                var newItem = new SubmissionResult();
                newOpportunity.SubmissionResults.Add(newItem);
                newItem.Amount = item.Amount;
                newItem.Comment = item.Comment;
                newItem.Company = item.Company;
                newItem.Discount = item.Discount;
                newItem.SpecialSuggestion = item.SpecialSuggestion;
            }
            newOpportunity.SubmissionTime = opportunity.SubmissionTime;

            context.Entry(opportunity).LoadCollectionIfNotLoaded(x => x.TechnicalPointsOfContact);
            foreach (var item in opportunity.TechnicalPointsOfContact)
            {
                // Points of contact, both technical and contracting, are cloned as new rows that
                // reference the same Employee and Company entities.
                var newItem = new OpportunityTechnicalPointOfContact();
                newOpportunity.TechnicalPointsOfContact.Add(newItem);
                newItem.Description = item.Description;
                context.Entry(item).LoadReferenceIfNotLoaded(x => x.Employee);
                newItem.Employee = item.Employee;
                context.Entry(item).LoadReferenceIfNotLoaded(x => x.Company);
                newItem.Company = item.Company;
            }
            context.Entry(opportunity).LoadCollectionIfNotLoaded(x => x.ContractingPointsOfContact);
            foreach (var item in opportunity.ContractingPointsOfContact)
            {
                var newItem = new OpportunityContractingPointOfContact();
                newOpportunity.ContractingPointsOfContact.Add(newItem);
                newItem.Description = item.Description;
                context.Entry(item).LoadReferenceIfNotLoaded(x => x.Employee);
                newItem.Employee = item.Employee;
                context.Entry(item).LoadReferenceIfNotLoaded(x => x.Company);
                newItem.Company = item.Company;
            }

            context.Entry(opportunity).LoadReferenceIfNotLoaded(x => x.TenderType);
            newOpportunity.TenderType = opportunity.TenderType;
            newOpportunity.Town = opportunity.Town;
            newOpportunity.Zip = opportunity.Zip;

            return newOpportunity;
        }
        /// <summary>
        /// Reloads the opportunity's own fields and then its BuildingTypes, both point-of-contact
        /// collections and Items from the database.
        /// </summary>
        public void RefreshOpportunity(Opportunity item)
        {
            RefreshOpportunityMainInfo(item);
            context.ReloadCollection(item, x => x.BuildingTypes);
            context.ReloadCollection(item, x => x.ContractingPointsOfContact);
            context.ReloadCollection(item, x => x.TechnicalPointsOfContact);
            context.ReloadCollection(item, x => x.Items);
        }
        public void RefreshOpportunityMainInfo(Opportunity item)
        {
            RefreshItem<Opportunity>(item, context.Opportunities);
        }

        /// <summary>
        /// Runs against the database, so activities added to opportunity.Items but not yet saved
        /// are not returned.
        /// </summary>
        public List<OpportunityItem> GetOpportunityActivities(Opportunity opportunity)
        {
            var query = context.OpportunityItems.
                Where(x => x.Opportunity.ID == opportunity.ID);
            return Executor.GetList(query);
        }

        /// <summary>
        /// The new activity is only added to opportunity.Items; no separate context call is made,
        /// and nothing is saved.
        /// </summary>
        public OpportunityItem AddOpportunityActivity(Opportunity opportunity, Employee employee)
        {
            var item = new OpportunityItem
            {
                Employee = employee
            };
            opportunity.Items.Add(item);
            return item;
        }
        /// <summary>
        /// Removes the activity through the shared DeleteItem helper.
        /// </summary>
        public void DeleteOpportunityActivity(OpportunityItem item)
        {
            DeleteItem(item, context.OpportunityItems);
        }

        /// <summary>
        /// Returns 1 when a to-do is created and 0 otherwise. A to-do is created only when the
        /// activity has an EmployeeID, some user account is linked to that employee, and no
        /// matching to-do exists yet.
        /// </summary>
        public int CreateTodoItem(OpportunityItem item)
        {
            int result = 0;

            if (item.EmployeeID != null && context.Users.Any(x => x.EmployeeID == item.EmployeeID))
            {
                // The module name is computed before the query, so the expression compares against
                // a plain string, "Acquisition".
                var module = ModuleType.Acquisition.ToString();
                // A to-do is treated as a duplicate when the responsible person, opportunity,
                // source activity and module all match. The check reads the database, so to-dos
                // added but not yet saved are not found.
                var query = context.TodoItems.
                    Where(x => x.ResponsibleID == item.EmployeeID && x.ProjectID == item.OpportunityID && x.ItemSourceID == item.ID && x.Module == module);
                var existingItem = Executor.GetFirstOrDefault(query);
                if (existingItem == null)
                {
                    var todoItem = new TodoItem();
                    context.TodoItems.Add(todoItem);
                    todoItem.ResponsibleID = item.EmployeeID.Value;
                    if (User != null)
                    {
                        if (User.EmployeeID.HasValue)
                        {
                            // The creator is filled only when the current user has an EmployeeID.
                            todoItem.Creator = GetEmployee(User.EmployeeID.Value);
                        }
                    }
                    todoItem.DateCreated = DateTime.Now;
                    todoItem.Description = item.Description;
                    // Null parts become empty in string concatenation. Example: Location "Site
                    // office" and Time "10:00" give "Site office (10:00)", and a null Location
                    // gives " (10:00)".
                    todoItem.Comments = item.Location + " (" + item.Time + ")";
                    todoItem.DueDate = item.Date;
                    todoItem.ProjectID = item.OpportunityID;
                    // item.Opportunity must be set, not only OpportunityID, or this line throws.
                    todoItem.ProjectName = item.Opportunity.Name;
                    todoItem.Module = module;
                    todoItem.ItemSourceID = item.ID;

                    // Marks the activity on its side as well. Both changes stay unsaved.
                    item.TodoItemCreated = true;
                    result++;
                }
            }

            return result;
        }
        /// <summary>
        /// Returns only the building types already linked to this opportunity in the database.
        /// </summary>
        public List<BuildingType> GetBuildingTypes(Opportunity opportunity)
        {
            var query = context.BuildingTypes.
                Where(x => x.Opportunities.Any(y => y.ID == opportunity.ID));
            return Executor.GetList(query);
        }
        /// <summary>
        /// Adds the type with no duplicate check and always returns true.
        /// </summary>
        public static bool AddBuildingType(Opportunity opportunity, BuildingType type)
        {
            opportunity.BuildingTypes.Add(type);
            return true;
        }
        /// <summary>
        /// The Contains guard makes removing a type that isn't linked a no-op.
        /// </summary>
        public static void RemoveBuildingType(Opportunity opportunity, BuildingType type)
        {
            if (opportunity.BuildingTypes.Contains(type))
            {
                opportunity.BuildingTypes.Remove(type);
            }
        }
        /// <summary>
        /// Returns the whole catalog in display order, read directly with ToList.
        /// </summary>
        public List<BuildingType> GetBuildingTypes()
        {
            return context.BuildingTypes.OrderBy(x => x.Order).ToList();
        }

        /// <summary>
        /// Reads the saved submission results for the opportunity.
        /// </summary>
        public List<SubmissionResult> GetSubmissionResults(Opportunity opportunity)
        {
            var query = context.SubmissionResults.
                Where(x => x.Opportunity.ID == opportunity.ID);
            return Executor.GetList(query);
        }
        /// <summary>
        /// Static because it only touches the opportunity's own collection, not the context.
        /// </summary>
        public static SubmissionResult AddSubmissionResult(Opportunity opportunity)
        {
            var item = new SubmissionResult();
            opportunity.SubmissionResults.Add(item);
            return item;
        }
        public void DeleteSubmissionResult(SubmissionResult item)
        {
            DeleteItem(item, context.SubmissionResults);
        }

        public List<OpportunityAttachment> GetAttachments(Opportunity opportunity)
        {
            var query = context.OpportunityAttachments.
                Where(x => x.OpportunityID == opportunity.ID);
            return Executor.GetList(query);
        }
        /// <summary>
        /// Returns null and adds nothing when UploadFile gives no data. On success, the file ID is
        /// recorded in UploadedFiles before the attachment row is built from the name, ID and CRC.
        /// </summary>
        public OpportunityAttachment AddAttachment(Opportunity opportunity, String fileName)
        {
            FileData fileData = UploadFile(fileName);
            if (fileData != null)
            {
                UploadedFiles.Add(fileData.ID);
                var item = new OpportunityAttachment();
                item.AddAttachmentData(fileName, fileData.ID, fileData.CRC);
                opportunity.Attachments.Add(item);
                return item;
            }

            return null;
        }
        /// <summary>
        /// An attachment's file is queued in FilesToDelete rather than removed here. Attachments
        /// without a GUID only lose their row.
        /// </summary>
        public void DeleteAttachment(OpportunityAttachment item)
        {
            if (item.GUID != null)
            {
                FilesToDelete.Add(item.GUID.Value);
            }
            DeleteItem(item, context.OpportunityAttachments);
        }

        public List<OpportunityTechnicalPointOfContact> GetTechnicalPOCs(Opportunity opportunity)
        {
            var query = context.OpportunityTechnicalPointsOfContact.
                Where(x => x.Opportunity.ID == opportunity.ID);
            return Executor.GetList(query);
        }
        /// <summary>
        /// Builds the contact with the given company and employee and adds it to the opportunity's
        /// collection, unsaved.
        /// </summary>
        public OpportunityTechnicalPointOfContact AddTechnicalPOC(Opportunity opportunity, Company company, Employee employee)
        {
            var item = new OpportunityTechnicalPointOfContact()
            {
                Company = company,
                Employee = employee,
            };
                opportunity.TechnicalPointsOfContact.Add(item);
            return item;
        }
        public void DeleteTechnicalPOC(OpportunityTechnicalPointOfContact item)
        {
            DeleteItem(item, context.OpportunityTechnicalPointsOfContact);
        }
        /// <summary>
        /// Reloads one technical contact through RefreshItem; RefreshContractingPOC does the same
        /// for contracting contacts.
        /// </summary>
        public void RefreshTechnicalPOC(OpportunityTechnicalPointOfContact item)
        {
            RefreshItem(item, context.OpportunityTechnicalPointsOfContact);
        }

        public List<OpportunityContractingPointOfContact> GetContractingPOCs(Opportunity opportunity)
        {
            var query = context.OpportunityContractingPointsOfContact.
                Where(x => x.Opportunity.ID == opportunity.ID);
            return Executor.GetList(query);
        }
        /// <summary>
        /// Adds the contracting contact to the opportunity's collection, unsaved.
        /// </summary>
        public OpportunityContractingPointOfContact AddContractingPOC(Opportunity opportunity, Company company, Employee employee)
        {
            var item = new OpportunityContractingPointOfContact()
            {
                Company = company,
                Employee = employee,
            };
            opportunity.ContractingPointsOfContact.Add(item);
            return item;
        }
        public void DeleteContractingPOC(OpportunityContractingPointOfContact item)
        {
            DeleteItem(item, context.OpportunityContractingPointsOfContact);
        }
        public void RefreshContractingPOC(OpportunityContractingPointOfContact item)
        {
            RefreshItem(item, context.OpportunityContractingPointsOfContact);
        }

        /// <summary>
        /// Lookup lists are returned in their Order column.
        /// </summary>
        public List<ContractType> GetContractTypes()
        {
            var query = context.ContractTypes.
                OrderBy(i => i.Order);
            return Executor.GetList(query);
        }
        /// <summary>
        /// Loads the full ordered list and searches it in memory. Returns null when the ID is
        /// absent.
        /// </summary>
        public ContractType GetContractType(int id)
        {
            return GetContractTypes().Find(x => x.ID == id);
        }

        public List<OpportunityStatus> GetOpportunityStatuses()
        {
            var query = context.OpportunityStatuses.
                OrderBy(i => i.Order);
            return Executor.GetList(query);
        }
        /// <summary>
        /// Returns null when no status has this ID.
        /// </summary>
        public OpportunityStatus GetOpportunityStatus(int id)
        {
            var query = context.OpportunityStatuses.
                Where(i => i.ID == id);
            return Executor.GetFirstOrDefault(query);
        }

        /// <summary>
        /// Builds a new, unsaved project from a tracked opportunity and marks the opportunity as
        /// converted. The cost account, project number, solicitation number and contract come from
        /// the caller; the other values come from the opportunity.
        /// </summary>
        public Project MoveOpportunityToProject(Opportunity opportunity, String costAccount, String projectNumber, String solicitationNumber, Contract contract)
        {
            // Precondition: the opportunity must be tracked and not deleted, because the loads
            // below go through the context. Otherwise an ApplicationException is thrown.
            if (context.Entry(opportunity).State == EntityState.Deleted ||
                context.Entry(opportunity).State == EntityState.Detached)
            {
                throw new System.ApplicationException("The object is detached or deleted.");
            }

            LoadOpportunityDetails(new List<Opportunity>() { opportunity });

            // ProjectNumber starts as "0000" and is replaced by the projectNumber argument later.
            // The other names are fixed defaults or come from resources.
            var project = new Project()
            {
                ProjectNumber = "0000",
                WBSName = "Projektstruktur",
                LocationName = "Lage",
                PercentComplete = 0,
                IsNew = true,
                InArchive = false,
                DrawingKindsName = TALDAREN.ResX.TALDAREN.DrawingKinds,
                DrawingTypesName = TALDAREN.ResX.TALDAREN.DrawingTypes,
                DesignPhasesName = TALDAREN.ResX.TALDAREN.DesignPhases,
                DesignStatesName = TALDAREN.ResX.TALDAREN.DesignStates,
                DrawingCustomAttributesName = TALDAREN.ResX.TALDAREN.Custom,
            };

            // The entry is taken before the project is added, so the first log line records the
            // state of a project the context is not tracking yet.
            var entry = context.Entry(project);
            LogBook.Instance.Add("New project created. Status: " + entry.State.ToString(), LogDetail.Any);

            context.Projects.Add(project);
            LogBook.Instance.Add("New project added to context. Status: " + entry.State.ToString(), LogDetail.Any);

            project.CostAccount = costAccount;            
            project.Contract = contract;
            // Country is copied only when the opportunity has a CountryID, so the project's
            // Country otherwise keeps its default.
            if (opportunity.CountryID != null)
            {
                project.Country = opportunity.Country;
            }
            project.Name = opportunity.Name;
            LogBook.Instance.Add("Project name: " + project.Name, LogDetail.Any);

            project.Address1 = opportunity.Address1;
            project.Address2 = opportunity.Address2;
            project.Address3 = opportunity.Address3;
            project.Street = opportunity.Street;
            project.Description = opportunity.Description;
            LogBook.Instance.Add("Project name: " + project.Description, LogDetail.Any);

            project.Comments = opportunity.Comments;
            LogBook.Instance.Add("Project name: " + project.Comments, LogDetail.Any);

            project.Region = opportunity.Region;
            // The solicitation number comes from the argument, not from the opportunity.
            project.SolicitationNumber = solicitationNumber;
            project.Zip = opportunity.Zip;
            project.Town = opportunity.Town;
            if (opportunity.ProjectManager != null)
            {
                project.ProjectManager = opportunity.ProjectManager;
                LogBook.Instance.Add("Project name: " + project.ProjectManager?.Name, LogDetail.Any);
            }

            project.ProjectNumber = projectNumber;
            LogBook.Instance.Add("Project number: " + project.ProjectNumber, LogDetail.Any);

            project.ContractualStartDate = opportunity.ProjectStart;
            project.ContractualEndDate = opportunity.ProjectEnd;

            project.AwardDate = opportunity.AwardDate;
            // Amount is set only when an awarded amount exists; otherwise it keeps the project's
            // default.
            if (opportunity.AwardedAmount != null)
            {
                project.Amount = opportunity.AwardedAmount.Value;
            }

            context.Entry(opportunity).LoadCollectionIfNotLoaded(x => x.ContractingPointsOfContact);
            // Each contracting contact becomes a new project contact with the same Employee and
            // Company. The technical contacts below follow the same pattern.
            foreach (var item in opportunity.ContractingPointsOfContact)
            {
                var projectPOC = new ProjectContractingPointOfContact();
                context.Entry(item).LoadReferenceIfNotLoaded(x => x.Employee);
                context.Entry(item).LoadReferenceIfNotLoaded(x => x.Company);
                projectPOC.Employee = item.Employee;
                projectPOC.Company = item.Company;
                projectPOC.Description = item.Description;
                LogBook.Instance.Add("Contracting POC added: " + projectPOC.Employee?.ToString() + " (" + projectPOC.Company?.ToString() + ")", LogDetail.Any);
                project.ContractingPointsOfContact.Add(projectPOC);
            }
            context.Entry(opportunity).LoadCollectionIfNotLoaded(x => x.TechnicalPointsOfContact);
            foreach (var item in opportunity.TechnicalPointsOfContact)
            {
                var projectPOC = new ProjectTechnicalPointOfContact();
                context.Entry(item).LoadReferenceIfNotLoaded(x => x.Employee);
                context.Entry(item).LoadReferenceIfNotLoaded(x => x.Company);
                projectPOC.Employee = item.Employee;
                projectPOC.Company = item.Company;
                projectPOC.Description = item.Description;
                LogBook.Instance.Add("Contracting POC added: " + projectPOC.Employee?.ToString() + " (" + projectPOC.Company?.ToString() + ")", LogDetail.Any); 
                project.TechnicalPointsOfContact.Add(projectPOC);
            }
            context.Entry(opportunity).LoadCollectionIfNotLoaded(x => x.Attachments);
            foreach (var item in opportunity.Attachments)
            {
                LogBook.Instance.Add("Adding attachment: " + item.Description, LogDetail.Any);
                // Attachments without a GUID are not carried over.
                if (item.GUID != null)
                {
                    LogBook.Instance.Add("Attachment GUI (old): " + item.GUID.Value.ToString(), LogDetail.Any);
                    var newGuid = CopyFile(item.GUID.Value);
                    LogBook.Instance.Add("Attachment GUI (new): " + newGuid.ToString(), LogDetail.Any);
                    // A copy that returns Guid.Empty counts as failed, and that attachment is
                    // skipped. A successful copy is recorded in UploadedFiles so it can be tracked
                    // like an upload.
                    if (newGuid != Guid.Empty)
                    {
                        UploadedFiles.Add(newGuid);
                        var projectAttachment = new ProjectAttachment()
                        {
                            Description = item.Description,
                            FileName = item.FileName,
                            FileDate = item.FileDate,
                            FileSize = item.FileSize,
                            GUID = newGuid
                        };
                        project.Attachments.Add(projectAttachment);
                        LogBook.Instance.Add("Attachment file name: " + item.FileName, LogDetail.Any);
                        LogBook.Instance.Add("Attachment file size: " + item.FileSize.ToString(), LogDetail.Any);
                        LogBook.Instance.Add("Attachment file date: " + item.FileDate, LogDetail.Any);
                    }
                }
            }
            // The opportunity is only flagged; it stays in place and is not archived. Both it and
            // the project remain unsaved.
            opportunity.Converted = true;

            return project;
        }
        public List<Country> GetCountries()
        {
            var query = context.Countries.
                OrderBy(i => i.Order);
            return Executor.GetList(query);
        }
        /// <summary>
        /// The database orders the names, and Distinct then runs in memory. Distinct keeps the
        /// first occurrence of each name, so the sorted order survives.
        /// </summary>
        public List<String> GetClients()
        {
            var query = (from i in     context.Opportunities  where i.Client != null orderby i.Client select i.Client);
            return new List<String >(Executor.GetList(query).Distinct());
        }
        /// <summary>
        /// Returns an empty list when no user is set, and all regions in display order for admins.
        /// </summary>
        public List<Region> GetRegions()
        {
            if (User != null)
            {
                if (HasRight(Rights.AdminOpportunities))
                {
                    var query = context.Regions.OrderBy(i => i.Order);
                    return Executor.GetList(query);
                }
                else
                {
                    var result = new List<Region>();
                    // Non-admins get the distinct regions reached through their roles' Region
                    // navigation. Each one is loaded again by ID, and regions that are missing are
                    // skipped.
                    var regionIDs = User.GeneralRoles.Where(x => x.Region != null).Select(x => x.Region.ID);
                    foreach (var i in regionIDs)
                    {
                        var region = GetRegion(i);
                        if (region != null && !result.Contains(region))
                        {
                            result.Add(region);
                        }
                    }
                    // Sort uses Region's default comparison, not the Order column used on the
                    // admin path.
                    result.Sort();
                    return result;
                }
            }
            return new List<Region>();
        }
        /// <summary>
        /// Returns null when no region has this ID.
        /// </summary>
        private Region GetRegion(int id)
        {
            var query = context.Regions.
                Where(i => i.ID == id);
            return Executor.GetFirstOrDefault(query);
        }
        public List<TenderType> GetTenderTypes()
        {
            var query = context.TenderTypes.
                OrderBy(i => i.Order);
            return Executor.GetList(query);
        }

        /// <summary>
        /// Contracts are listed by name.
        /// </summary>
        public List<Contract> GetContracts()
        {
            var query = context.Contracts.
                OrderBy(x => x.Name);
            return Executor.GetList(query);
        }

        public List<String> GetAwardedCompanies()
        {
            // The ordering before Distinct is not kept by the distinct query. The list is
            // therefore sorted again in memory with the default string comparison, which can
            // differ from the database collation.
            var query = (from i in     context.Opportunities  where i.AwardedCompany != null orderby i.AwardedCompany select i.AwardedCompany).Distinct();
            var result =  Executor.GetList(query);
            result.Sort();
            return result;
        }
    }
}
