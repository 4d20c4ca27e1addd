/*
 * Manages a project's deficiencies and the records attached to them through an Entity Framework
 * context inherited from ProjectController: their causers, history entries, attachments, photos,
 * occasions with attendees and distribution lists, plus lookup types, statuses, letters and
 * reports. Reads build LINQ queries scoped to the controller's projectID and run them through
 * Executor, while add, copy and delete methods only change the tracked context, so nothing reaches
 * the database until the caller saves. Users holding the DeficienciesEditAsClient right are
 * treated as clients: internal deficiencies are filtered out for them, and new deficiencies and
 * occasions are flagged as client-entered. Deleting a deficiency or occasion removes its child
 * rows first, and stored files are handled through the upload, download, copy and delete helpers
 * of the base class.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.IO;
using System.Data.Entity;

using TALDAREN.Model;
using TALDAREN.ResX;
using TALDAREN.Controllers.Configuration;

namespace TALDAREN.Controllers.Deficiencies
{
    /// <summary>
    /// Bound to one project and user at construction; every project-scoped query below filters on
    /// that projectID, and the rights checks run against that user.
    /// </summary>
    public class DeficienciesController : ProjectController, IAttachmentManager<Deficiency, DeficiencyAttachment>, IDBControllerBase
    {
        #region Public methods
        public DeficienciesController(ConnectionManager connectionManager, Int32 projectID, String userName)
            : base(connectionManager, projectID, userName)
        {
        }
        public DeficienciesController(Int32 projectID, String userName)
            : base(projectID, userName)
        {
            
        }
        /// <summary>
        /// CanEdit, CanEditAsClient and CanPrint each map one right onto a Boolean for the caller;
        /// CanEditAsClient also drives the client filtering and flags in this class.
        /// </summary>
        public Boolean CanEdit()
        {
            return HasRight(Rights.DeficienciesEdit);
        }
        public Boolean CanEditAsClient()
        {
            return HasRight(Rights.DeficienciesEditAsClient);
        }
        public Boolean CanPrint()
        {
            return HasRight(Rights.DeficienciesPrint);
        }
        #region Deficiency Methods
        public List<Deficiency> GetDeficiencies()
        {
            var query = context.Deficiencies
                .Include(x => x.Causers)
                .Include(x => x.WBSItem)
                .Include(x => x.DeficiencyType)
                .Where(x => x.ProjectID == this.projectID);
            // Client users get only rows with IsInternal false, so internal deficiencies stay
            // hidden from them.
            if (HasRight(Rights.DeficienciesEditAsClient))
            {
                query = query.Where(x => x.IsInternal == false);
            }
            return Executor.GetList(query);
        }
        /// <summary>
        /// Same filtering as GetDeficiencies, limited to rows with IsClosed false, and it also
        /// includes Status.
        /// </summary>
        public List<Deficiency> GetOpenDeficiencies()
        {
            var query = context.Deficiencies
                .Include(x => x.Status)
                .Include(x => x.Causers)
                .Include(x => x.WBSItem)
                .Include(x => x.DeficiencyType)
                .Where(x => x.ProjectID == projectID && x.IsClosed == false);
            if (HasRight(Rights.DeficienciesEditAsClient))
            {
                query = query.Where(x => x.IsInternal == false);
            }
            return Executor.GetList(query);
        }
        /// <summary>
        /// Looks up by ID alone, with no project or IsInternal filter, unlike the list methods.
        /// </summary>
        public Deficiency GetDeficiency(Int32 id)
        {
            var query = context.Deficiencies.Where(x => x.ID == id);
            return Executor.GetFirstOrDefault(query);
        }
        /// <summary>
        /// Running one query with all the includes for the given IDs lets the context load their
        /// details in a single round trip; the returned list is discarded, so the call matters only
        /// for that side effect on the context. A null or empty list returns before any query is
        /// built.
        /// </summary>
        public void LoadDeficiencyDetails(List<Deficiency> items)
        {
            if (items == null || items.Count() == 0)
            {
                return;
            }
            var ids = items.ConvertAll(x => x.ID);
            var query = context.Deficiencies
                .Include(x => x.Attachments)
                .Include(x => x.Causers)
                .Include(x => x.Status)
                .Include(x => x.DeficiencyType)
                .Include(x => x.History)
                .Include(x => x.WBSItem)
                .Include(x => x.Photos)
                .Where(x => ids.Contains(x.ID));
            Executor.GetList(query);
        }
        /// <summary>
        /// Creates and adds a deficiency with the next project number, the current user as author,
        /// and the status with the lowest Order. If the status table is empty, Status stays null;
        /// without a user or employee, EnteredBy and StatusEnteredBy stay null. A creation history
        /// entry is added to its History.
        /// </summary>
        public Deficiency AddDeficiency()
        {
            Deficiency deficiency = new Deficiency();
            deficiency.Project = GetProject(projectID);
            deficiency.Number = GetNextDeficiencyNumber();
            deficiency.EnteredByClient = CanEditAsClient();
            deficiency.DateEntered = DateTime.Now;
            deficiency.StatusDate = DateTime.Now;
            deficiency.StatusEnteredBy = User?.Employee?.Name;
            deficiency.Status = context.DeficiencyStatuses.OrderBy(x => x.Order).FirstOrDefault();
            if (User != null && User.Employee != null)
            {
                deficiency.EnteredBy = User.Employee.Name;
            }
            context.Deficiencies.Add(deficiency);
            DeficiencyHistoryItem history = new DeficiencyHistoryItem();
            if (User != null && User.Employee != null)
            {
                history.Employee = User.Employee.Name;
            }
            history.Status = TALDAREN.ResX.TALDAREN.DeficiencyCreated;
            history.Date = DateTime.Now;
            deficiency.History.Add(history);
            return deficiency;
        }
        /// <summary>
        /// Duplicates a deficiency with a fresh Number and copies of its attachments and causers.
        /// DateEntered, History and Photos are not copied. Lookup references such as
        /// DeficiencyType, WBSItem, Status and Project are shared rather than duplicated.
        /// </summary>
        public Deficiency CopyDeficiency(Deficiency deficiency)
        {
            Deficiency item = new Deficiency();
            foreach (DeficiencyAttachment attachment in deficiency.Attachments)
            {
                DeficiencyAttachment itemAttachment = new DeficiencyAttachment();
                context.DeficiencyAttachments.Add(itemAttachment);
                item.Attachments.Add(itemAttachment);
                itemAttachment.Description = attachment.Description;
                itemAttachment.FileDate = attachment.FileDate;
                itemAttachment.FileName = attachment.FileName;
                itemAttachment.FileSize = attachment.FileSize;
                // An attachment with a stored file gets whatever GUID CopyFile returns for the
                // source GUID; one without a GUID is copied as metadata only.
                if (attachment.GUID.HasValue)
                {
                    itemAttachment.GUID = CopyFile(attachment.GUID.Value);
                }
            }
            foreach (DeficiencyCauser causer in deficiency.Causers)
            {
                // The new causer is attached only through item.Causers, so the context tracks it
                // once the copy is added below.
                DeficiencyCauser itemCauser = new DeficiencyCauser()
                {
                    Company = causer.Company,
                    Deadline = causer.Deadline,
                    Status = causer.Status,
                    StatusDate = causer.StatusDate,
                    StatusEnteredBy = causer.StatusEnteredBy, 
                    StatusComment = causer.StatusComment
                };
                item.Causers.Add(itemCauser);
            }
            item.Comments = deficiency.Comments;
            item.Deadline = deficiency.Deadline;
            item.DeficiencyType = deficiency.DeficiencyType;
            item.Description = deficiency.Description;
            item.EnteredBy = deficiency.EnteredBy;
            item.EnteredByClient = deficiency.EnteredByClient;
            item.EstimatedCosts = deficiency.EstimatedCosts;
            item.IsInternal = deficiency.IsInternal;
            item.IsSafetyIssue = deficiency.IsSafetyIssue;
            item.WBSItem = deficiency.WBSItem;
            item.Location = deficiency.Location;
            item.Number = GetNextDeficiencyNumber();
            item.Occasion = deficiency.Occasion;
            item.Project = deficiency.Project;
            item.Status = deficiency.Status;
            item.StatusDate = deficiency.StatusDate;
            item.StatusEnteredBy = deficiency.StatusEnteredBy;
            context.Deficiencies.Add(item);
            return item;
        }
        /// <summary>
        /// Unlike CopyDeficiency, this runs through AddDeficiency, so the result gets a new Number,
        /// the current user as EnteredBy and a creation history entry. It then overwrites the
        /// defaults with the old values, including DateEntered and Status. Attachments are not
        /// carried over, and photos are linked, not duplicated.
        /// </summary>
        public Deficiency CreateNew(Deficiency oldDeficiency)
        {
            Deficiency newDeficiency = AddDeficiency();
            if (oldDeficiency.Causers != null)
            {
                foreach (DeficiencyCauser oldCauser in oldDeficiency.Causers)
                {
                    // AddDeficiencyCauser stamps the current user and the first status, and the
                    // lines below then replace those with the old causer's status details.
                    DeficiencyCauser newCauser = AddDeficiencyCauser(newDeficiency, oldCauser.Company);
                    newCauser.Deadline = oldCauser.Deadline;
                    newCauser.Status = oldCauser.Status;
                    newCauser.StatusComment = oldCauser.StatusComment;
                    newCauser.StatusDate = oldCauser.StatusDate;
                    newCauser.StatusEnteredBy = oldCauser.StatusEnteredBy;
                    newCauser.StatusID = oldCauser.StatusID;
                }
            }
            newDeficiency.Comments = oldDeficiency.Comments;
            newDeficiency.DateEntered = oldDeficiency.DateEntered;
            newDeficiency.Deadline = oldDeficiency.Deadline;
            newDeficiency.DeficiencyType = oldDeficiency.DeficiencyType;
            newDeficiency.Description = oldDeficiency.Description;
            newDeficiency.EnteredByClient = oldDeficiency.EnteredByClient;
            newDeficiency.EstimatedCosts = oldDeficiency.EstimatedCosts;
            newDeficiency.IsInternal = oldDeficiency.IsInternal;
            newDeficiency.IsSafetyIssue = oldDeficiency.IsSafetyIssue;
            newDeficiency.Location = oldDeficiency.Location;
            newDeficiency.Occasion = oldDeficiency.Occasion;
            if (oldDeficiency.Photos != null)
            {
                foreach (Photo photo in oldDeficiency.Photos)
                {
                    // Links the same Photo entities, so both deficiencies then refer to one set of
                    // photos.
                    DeficienciesController.AddPhotoToDeficiency(newDeficiency, photo);
                }
            }
            newDeficiency.Status = oldDeficiency.Status;
            newDeficiency.StatusComment = oldDeficiency.StatusComment;
            newDeficiency.StatusDate = oldDeficiency.StatusDate;
            newDeficiency.StatusEnteredBy = oldDeficiency.StatusEnteredBy;
            newDeficiency.WBSItem = oldDeficiency.WBSItem;
            return newDeficiency;
        }
        public Deficiency GetDeficiencyByNumber(Int32 n)
        {
            // Numbers are unique only per project, so the projectID filter is needed to pick the
            // right row.
            var query = context.Deficiencies.Where(i => i.ProjectID == projectID && i.Number.Value == n);
            return Executor.GetFirstOrDefault(query);
        }
        /// <summary>
        /// Returns one more than the project's highest Number, or 1 when none exists. The cast to
        /// Int32? makes Max return null on an empty set instead of throwing. For example, existing
        /// numbers 3 and 7 give 8.
        /// </summary>
        Int32 GetNextDeficiencyNumber()
        {
            var maxNumber = context.Deficiencies
                .Where(item => item.ProjectID == this.projectID)
                .Max(item => (Int32?)item.Number);
            if (maxNumber.HasValue)
            {
                return maxNumber.Value + 1;
            }
            else
            {
                return 1;
            }
        }
        /// <summary>
        /// Children go first: attachments are loaded by query and deleted, then causers and
        /// history, then the deficiency itself. ToList takes a snapshot so the loops don't
        /// enumerate collections that deleting can change.
        /// </summary>
        public void DeleteDeficiency(Deficiency item)
        {
            var query = context.DeficiencyAttachments.Where(x => x.DeficiencyID == item.ID);
            foreach (DeficiencyAttachment attachment in Executor.GetList(query))
            {
                DeleteAttachment(attachment);
            }
            item.Causers.ToList().ForEach(x => DeleteDeficiencyCauser(x));
            item.History.ToList().ForEach(x => DeleteItem(x, context.DeficiencyHistoryItems));
            DeleteItem(item, context.Deficiencies);
        }
        /// <summary>
        /// RefreshItem reloads the deficiency, and History, Causers and Photos are reloaded
        /// separately so they also match the database.
        /// </summary>
        public void RefreshDeficiency(Deficiency item)
        {
            RefreshItem(item, context.Deficiencies);
            context.ReloadCollection(item, x => x.History);
            context.ReloadCollection(item, x => x.Causers);
            context.ReloadCollection(item, x => x.Photos);
        }
        #endregion
        #region DeficiencyCauser Methods
        public List<DeficiencyCauser> GetDeficiencyCausers(Deficiency deficiency)
        {
            var query = context.DeficiencyCausers.Where(x => x.DeficiencyID == deficiency.ID);
            return Executor.GetList(query);
        }
        public DeficiencyCauser GetDeficiencyCauser(Deficiency deficiency, Company company)
        {
            var query = context.DeficiencyCausers.Where(x => x.DeficiencyID == deficiency.ID && x.CompanyID == company.ID);
            return Executor.GetFirstOrDefault(query);
        }
        /// <summary>
        /// New causers start with the status that has the lowest Order, stamped with the current
        /// time and user; Status is null if no statuses exist.
        /// </summary>
        public DeficiencyCauser AddDeficiencyCauser(Deficiency deficiency, Company company)
        {
            DeficiencyCauser causer = new DeficiencyCauser();
            causer.Company = company;
            causer.Deficiency = deficiency;
            causer.StatusDate = DateTime.Now;
            causer.StatusEnteredBy = User?.Employee?.Name;
            causer.Status = context.DeficiencyStatuses.OrderBy(x => x.Order).FirstOrDefault();
            context.DeficiencyCausers.Add(causer);
            return causer;
        }
        public void DeleteDeficiencyCauser(DeficiencyCauser item)
        {
            DeleteItem(item, context.DeficiencyCausers);
        }
        #endregion
        #region DeficiencyHistory Methods
        public List<DeficiencyHistoryItem> GetDeficiencyHistory(Deficiency deficiency)
        {
            // Sorted by Date, so the result reads oldest first.
            var query = context.DeficiencyHistoryItems.Where(x => x.Deficiency.ID == deficiency.ID).OrderBy(x => x.Date);
            return Executor.GetList(query);
        }
        /// <summary>
        /// A null deficiency yields null and adds nothing. Otherwise the entry records the current
        /// employee's name, and their company name only when the employee has a company; the entry
        /// is added through deficiency.History.
        /// </summary>
        public DeficiencyHistoryItem AddDeficiencyHistoryItem(Deficiency deficiency, String status, DateTime? deadline, String comment)
        {
            if (deficiency == null)
            {
                return null;
            }
            else
            {
                DeficiencyHistoryItem item = new DeficiencyHistoryItem();
                Employee userEmployee = GetEmployee();
                item.Employee = userEmployee.Name;
                item.Status = status;
                item.Comment = comment;
                item.Date = DateTime.Now;
                item.Deadline = deadline;
                if (userEmployee.Company != null)
                {
                    item.Company = userEmployee.Company.Name;
                }
                deficiency.History.Add(item);
                return item;
            }
        }
        #endregion
        #region DeficiencyAttachment Methods
        public List<DeficiencyAttachment> GetAttachments(Deficiency item)
        {
            var query = context.DeficiencyAttachments.Where(x => x.Deficiency.ID == item.ID);
            return Executor.GetList(query);
        }
        /// <summary>
        /// UploadFile returns null when there is nothing to store, and null is passed back. The
        /// uploaded ID is recorded in UploadedFiles before the attachment is built. If building it
        /// throws, the error goes to OnDataError, the stored file is deleted and null is returned.
        /// </summary>
        public DeficiencyAttachment AddAttachment(Deficiency item, String fileName)
        {
            var data = UploadFile(fileName);
            if (data != null)
            {
                this.UploadedFiles.Add(data.ID);
                DeficiencyAttachment attachment = new DeficiencyAttachment();
                try
                {
                    attachment.AddAttachmentData(fileName, data.ID, data.CRC);
                    item.Attachments.Add(attachment);
                    return attachment;
                }
                catch (Exception ex)
                {
                    OnDataError(ex);
                    DeleteFile(data.ID);
                    return null;
                }
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// The stored file is not deleted here; its GUID is queued in FilesToDelete while the row
        /// is removed from the context.
        /// </summary>
        public void DeleteAttachment(DeficiencyAttachment item)
        {
            if (item.GUID.HasValue)
            {
                this.FilesToDelete.Add(item.GUID.Value);
            }
            DeleteItem(item, context.DeficiencyAttachments);
        }
        #endregion
        #region DeficiencyOccasion Methods
        public List<DeficiencyOccasion> GetOccasions()
        {
            var query = context.DeficiencyOccasions
                .Where(x => x.ProjectID == projectID)
                .OrderBy(x => x.Date);
            return Executor.GetList(query);
        }
        /// <summary>
        /// ProjectID is set directly, and EnteredByClient reflects whether the current user holds
        /// the client right.
        /// </summary>
        public DeficiencyOccasion AddOccasion()
        {
            DeficiencyOccasion item = new DeficiencyOccasion();
            item.ProjectID = projectID;
            item.EnteredByClient = CanEditAsClient();
            context.DeficiencyOccasions.Add(item);
            return item;
        }
        /// <summary>
        /// Attendees and distribution entries are removed before the occasion itself, using ToList
        /// snapshots as in DeleteDeficiency.
        /// </summary>
        public void DeleteOccasion(DeficiencyOccasion item)
        {
            item.Attendees.ToList().ForEach(x => DeleteOccasionAttendee(x));
            item.DistributionList.ToList().ForEach(x => DeleteOccasionDistributionItem(x));
            DeleteItem(item, context.DeficiencyOccasions);
        }
        public void RefreshOccasion(DeficiencyOccasion item)
        {
            RefreshItem(item, context.DeficiencyOccasions);
        }
        #endregion
        #region DeficiencyOccasionAttendee Methods
        public List<DeficiencyOccasionAttendee> GetOccasionAttendees(DeficiencyOccasion occasion)
        {
            var query = context.DeficiencyOccasionAttendees.Where(x => x.OccasionID == occasion.ID);
            return Executor.GetList(query);
        }
        /// <summary>
        /// The attendee is attached only through occasion.Attendees, not added to a set directly;
        /// AddOccasionDistributionItem follows the same pattern.
        /// </summary>
        public DeficiencyOccasionAttendee AddOccasionAttendee(DeficiencyOccasion occasion, Employee employee)
        {
            DeficiencyOccasionAttendee item = new DeficiencyOccasionAttendee();
            item.Employee = employee;
            occasion.Attendees.Add(item);
            return item;
        }
        public void DeleteOccasionAttendee(DeficiencyOccasionAttendee item)
        {
            DeleteItem(item, context.DeficiencyOccasionAttendees);
        }
        #endregion
        #region DeficiencyOccasionDistributionItem Methods
        public List<DeficiencyOccasionDistributionItem> GetOccasionDistributionItems(DeficiencyOccasion occasion)
        {
            var query = context.DeficiencyOccasionDistributionItems.Where(x => x.OccasionID == occasion.ID);
            return Executor.GetList(query);
        }
        public DeficiencyOccasionDistributionItem AddOccasionDistributionItem(DeficiencyOccasion occasion, Employee employee)
        {
            DeficiencyOccasionDistributionItem item = new DeficiencyOccasionDistributionItem();
            item.Employee = employee;
            occasion.DistributionList.Add(item);
            return item;
        }
        public void DeleteOccasionDistributionItem(DeficiencyOccasionDistributionItem item)
        {
            DeleteItem(item, context.DeficiencyOccasionDistributionItems);
        }
        #endregion
        #region Additional Data Methods
        /// <summary>
        /// Types and statuses are global lookups, not project-scoped, and are returned sorted by
        /// Order.
        /// </summary>
        public List<DeficiencyType> GetDeficiencyTypes()
        {
            var query = context.DeficiencyTypes
                .OrderBy(i => i.Order);
            return Executor.GetList(query);
        }
        public List<DeficiencyStatus> GetDeficiencyStatuses()
        {
            var query = context.DeficiencyStatuses
                .OrderBy(i => i.Order);
            return Executor.GetList(query);
        }
        public DeficiencyStatus GetDeficiencyStatus(Int32 id)
        {
            var query = context.DeficiencyStatuses.Where(i => i.ID == id);
            return Executor.GetFirstOrDefault(query);
        }
        #endregion
        #region Photo Methods
        /// <summary>
        /// A photo is shown if it is not internal, or if its EnteredByClient flag matches the
        /// caller's role. For example, a client sees public photos and internal ones entered by
        /// clients, but not internal ones entered by non-clients.
        /// </summary>
        public List<Photo> GetPhotos()
        {
            Boolean userIsClient = CanEditAsClient();
            var query = context.Photos
                .Where(x => x.ProjectID == projectID && (x.Internal == false || x.EnteredByClient == userIsClient))
                .OrderByDescending(x => x.PhotoTaken);
            return Executor.GetList(query);
        }
        public Photo GetPhoto(Int32 id)
        {
            var query = context.Photos.Where(x => x.ID == id);
            return Executor.GetFirstOrDefault(query);
        }
        /// <summary>
        /// Any existing file at fileName is deleted first. A photo without a GUID therefore leaves
        /// no file there. Exceptions go to OnDataError and are not rethrown.
        /// </summary>
        public void SavePhoto(Photo item, string fileName)
        {
            try
            {
                if (File.Exists(fileName))
                {
                    File.Delete(fileName);
                }
                if (item.GUID.HasValue)
                {
                    // The CRC is passed only when the photo has one; otherwise null is passed.
                    DownloadFile(item.GUID.Value, fileName, item.CRC.HasValue ? (UInt32?)item.CRC : null);
                }
            }
            catch (Exception ex)
            {
                OnDataError(ex);
            }
        }
        public List<Photo> GetPhotos(Deficiency deficiency)
        {
            var query = context.Photos.Where(i => i.Deficiencies.Any(x => x.ID == deficiency.ID));
            return Executor.GetList(query);
        }
        /// <summary>
        /// Both static helpers only change the deficiency's Photos collection and never touch the
        /// context or the photo itself.
        /// </summary>
        public static void AddPhotoToDeficiency(Deficiency deficiency, Photo photo)
        {
            deficiency.Photos.Add(photo);
        }
        public static void RemovePhotoFromDeficiency(Deficiency deficiency, Photo photo)
        {
            deficiency.Photos.Remove(photo);
        }
        /// <summary>
        /// Returns null for a missing photo or one without a stored file. eventsEnabled is cleared
        /// for the duration of the download and set back to true afterwards.
        /// </summary>
        public Byte[] GetPhotoFile(Photo photo)
        {
            if (photo == null || !photo.GUID.HasValue)
            {
                return null;
            }
            else
            {
                this.eventsEnabled = false;
                Byte[] data = DownloadFile(photo.GUID.Value, photo.CRC.HasValue ? (UInt32?)photo.CRC : null);
                this.eventsEnabled = true;
                return data;
            }
        }
        public void RefreshPhoto(Photo photo)
        {
            RefreshItem(photo, context.Photos);
        }
        #endregion
        #region ProjectLetter Methods
        public List<ProjectLetter> GetLetters()
        {
            // Letters for the project are returned sorted by Name.
            var query = context.ProjectLetters.Where(x => x.ProjectID == ProjectID).OrderBy(x => x.Name);
            return Executor.GetList(query);
        }
        #endregion
        /// <summary>
        /// Reports are matched on the module's name, so the enum value Deficiencies must match the
        /// Name stored on the report's Module. Translations are included, and results are sorted by
        /// report Name.
        /// </summary>
        public IEnumerable<Report> GetReports()
        {
            String moduleName = ModuleType.Deficiencies.ToString();
            var query = context.Reports
                              .Include(x => x.Translations)
                              .Where(x => x.Module.Name == moduleName)
                              .OrderBy(x => x.Name);
            return Executor.GetList(query);
        }
        #endregion
    }
}
