using TALDAREN.Controllers.Configuration;
using TALDAREN.Controllers.Files;
using TALDAREN.Model;
using BELVOVEX.Log;
using BELVOVEX.Tools;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace TALDAREN.Controllers.DailyReports
{
    /// <summary>
    /// A controller for daily reports.
    /// </summary>
    public class DailyReportsController : ProjectController, IAttachmentManager<DailyReport, DailyReportAttachment>
    {
        #region Constructors

        /// <summary>
        /// Creates a new instance of the class.
        /// </summary>
        /// <param name="connectionManager">A ConnectionManager instance used as a database connection provider.</param>
        /// <param name="projectID">The current project ID.</param>
        /// <param name="userName">Name of the current user.</param>
        public DailyReportsController(ConnectionManager connectionManager, int projectID, string userName) : base(connectionManager, projectID, userName) { }

        /// <summary>
        /// Creates a new instance of the class.
        /// </summary>
        /// <param name="projectID">The current project ID.</param>
        /// <param name="userName">Name of the current user.</param>
        public DailyReportsController(int projectID, string userName) : base(projectID, userName) { }

        #endregion
        #region Access rights

        /// <summary>
        /// Tells if the user has a right to edit daily reports.
        /// </summary>
        public bool CanEdit() => HasRight(Rights.DailyReportsEdit);

        /// <summary>
        /// Tells if the user has a right to edit daily reports as a client project owner.
        /// </summary>
        public bool CanEditAsClient() => HasRight(Rights.DailyReportsEditAsClient);

        /// <summary>
        /// Tells if the user has a right to print daily reports.
        /// </summary>
        public bool CanPrint() => HasRight(Rights.DailyReportsPrint);

        #endregion
        #region Daily reports

        /// <summary>
        /// Gets the project's daily reports.
        /// </summary>
        /// <param name="predicate">An additional filtering condition.</param>
        /// <returns>The list of reports.</returns>
        public List<DailyReport> GetDailyReports(Func<DailyReport, bool> predicate = null)
        {
            var query = context.DailyReports
                .Include(x => x.MachineOperations)
                .Include(x => x.MaterialDeliveries)
                .Include(x => x.Workers)
                .Include(x => x.WorkItems)
                .OrderBy(x => x.Day)
                .Where(x => x.ProjectID == ProjectID);

            var result = Executor.GetList(query);

            if (predicate != null)
                result = result.Where(predicate).ToList();

            return result;
        }

        /// <summary>
        /// Gets the daily report for the selected date.
        /// </summary>
        public DailyReport GetDailyReport(DateTime date)
        {
            var query = context.DailyReports
                .Where(x => x.ProjectID == ProjectID && x.Day == date);

            return Executor.GetFirstOrDefault(query);
        }

        /// <summary>
        /// Gets the daily report with the specified ID.
        /// </summary>
        public DailyReport GetDailyReport(int id)
        {
            var query = context.DailyReports
                .Where(x => x.ID == id);

            return Executor.GetFirstOrDefault(query);
        }

        /// <summary>
        /// Loads daily report details from the database to allow further sorting and filtering.
        /// </summary>
        /// <param name="items">The daily reports to load details for.</param>
        public void LoadDailyReportDetails(List<DailyReport> items)
        {
            if (items == null || items.Count() == 0)
                return;

            var ids = items.ConvertAll(x => x.ID);

            var query = context.DailyReports
                .Include(x => x.Attachments)
                .Include(x => x.MachineOperations)
                .Include(x => x.MaterialDeliveries)
                .Include(x => x.Photos)
                .Include(x => x.Workers)
                .Include(x => x.WorkItems)
                .Include(x => x.Instructions)
                .Include(x => x.Distortions)
                .Include(x => x.Meetings)
                .Where(x => ids.Contains(x.ID));

            Executor.GetList(query);
        }

        /// <summary>
        /// Adds a new daily report to this project.
        /// </summary>
        /// <param name="day">The report date.</param>
        /// <returns>A DailyReport instance.</returns>
        public DailyReport AddDailyReport(DateTime day)
        {
            // If the 'day' parameter contains time, only the date will be taken.
            var item = new DailyReport { Day = day.Date, ProjectID = this.ProjectID };

            var lastReportQuery = context.DailyReports
                .Where(x => x.ProjectID == this.ProjectID)
                .OrderByDescending(x => x.Day);

            var report = Executor.GetFirstOrDefault(lastReportQuery);

            if (report != null)
            {
                item.WorkTimeStart = report.WorkTimeStart;
                item.WorkTimeEnd = report.WorkTimeEnd;
            }

            context.DailyReports.Add(item);

            // Renumbering
            var query = context.DailyReports
                .OrderBy(x => x.Day)
                .Where(x => x.ProjectID == projectID);

            var reports = Executor.GetList(query);
            reports.Add(item);

            RenumberDailyReports(reports);

            return item;
        }

        /// <summary>
        /// Deletes the specified daily report from the database.
        /// </summary>
        /// <param name="item">The daily report to delete.</param>
        public void DeleteDailyReport(DailyReport item)
        {
            LoadDailyReportDetails(new List<DailyReport>() { item });

            item.Attachments.ToList().ForEach(x => DeleteAttachment(x));
            item.Distortions.ToList().ForEach(x => DeleteDistortion(x));
            item.Instructions.ToList().ForEach(x => DeleteInstruction(x));
            item.MachineOperations.ToList().ForEach(x => DeleteMachineOperation(x));
            item.MaterialDeliveries.ToList().ForEach(x => DeleteMaterialDelivery(x));
            item.Photos.ToList().ForEach(x => RemovePhotoFromDailyReport(item, x));
            item.Workers.ToList().ForEach(x => DeleteWorker(x));
            item.WorkItems.ToList().ForEach(x => DeleteWorkItem(x));
            item.Meetings.ToList().ForEach(x => DeleteMeeting(x));

            DeleteItem(item, context.DailyReports);

            // Renumbering
            var query = context.DailyReports
                .OrderBy(x => x.Day)
                .Where(x => x.ProjectID == projectID);

            RenumberDailyReports(Executor.GetList(query));
        }

        /// <summary>
        /// Renumbers daily reports sequentially.
        /// </summary>
        /// <param name="reports">The daily reports to renumber.</param>
        private void RenumberDailyReports(List<DailyReport> reports)
        {
            var actualReports = reports
                .Where(x => context.Entry<DailyReport>(x).State != EntityState.Deleted && 
                    context.Entry<DailyReport>(x).State != EntityState.Detached)
                .OrderBy(x => x.Day);

            var number = 1;

            foreach (var report in actualReports)
            {
                if (report.Number != number)
                    report.Number = number;

                ++number;
            }
        }

        /// <summary>
        /// Refreshes the specified daily report from the database.
        /// </summary>
        /// <param name="item">The daily report to refresh.</param>
        public void RefreshDailyReport(DailyReport item)
        {
            RefreshItem(item, context.DailyReports);

            context.ReloadCollection(item, x => x.Workers);
            context.ReloadCollection(item, x => x.WorkItems);
            context.ReloadCollection(item, x => x.MachineOperations);
            context.ReloadCollection(item, x => x.MaterialDeliveries);
            context.ReloadCollection(item, x => x.Distortions);
            context.ReloadCollection(item, x => x.Instructions);
            context.ReloadCollection(item, x => x.Photos);
        }

        /// <summary>
        /// Copies details from an existing daily report to the new one. Only empty fields are updated and all detail objects are copied.
        /// </summary>
        /// <param name="report">The report to copy data to.</param>
        /// <param name="date">The date of the report to copy data from.</param>
        public void CopyDataFromReport(DailyReport report, DateTime date)
        {
            var query = context.DailyReports
                .Include(x => x.MachineOperations)
                .Include(x => x.MaterialDeliveries)
                .Include(x => x.Workers)
                .Include(x => x.WorkItems)
                .Where(x => x.ProjectID == projectID && x.Day == date);

            var template = Executor.GetFirstOrDefault(query);

            if (template == null)
                return;

            if (!report.WorkTimeStart.HasValue)
                report.WorkTimeStart = template.WorkTimeStart;

            if (!report.WorkTimeEnd.HasValue)
                report.WorkTimeEnd = template.WorkTimeEnd;

            foreach (var item in template.MaterialDeliveries.ToList())
            {
                var materialDelivery = new MaterialDelivery();

                report.MaterialDeliveries.Add(materialDelivery);

                materialDelivery.Material = item.Material;
                materialDelivery.Quantity = item.Quantity;
                materialDelivery.Company = item.Company;
                materialDelivery.Unit = item.Unit;
            }

            foreach (var item in template.MachineOperations.ToList())
            {
                var machineOperation = new MachineOperation();

                report.MachineOperations.Add(machineOperation);

                machineOperation.Company = item.Company;
                machineOperation.Hours = item.Hours;
                machineOperation.Machine = item.Machine;
                machineOperation.Number = item.Number;
            }

            foreach (var item in template.WorkItems.ToList())
            {
                var workItem = new WorkItem();

                report.WorkItems.Add(workItem);

                workItem.Company = item.Company;
                workItem.Description = item.Description;
                workItem.WBSItem = item.WBSItem;
                workItem.Location = item.Location;
            }

            foreach (var item in template.Workers.ToList())
            {
                var worker = new Worker();

                report.Workers.Add(worker);

                worker.Company = item.Company;
                worker.Craftsmen = item.Craftsmen;
                worker.Foremen = item.Foremen;
                worker.Helpers = item.Helpers;
                worker.Machinists = item.Machinists;
                worker.Others = item.Others;
                worker.SiteManagers = item.SiteManagers;
                worker.Supervisors = item.Supervisors;
                worker.Workers = item.Workers;
            }

            if (String.IsNullOrWhiteSpace(report.Comments))
                report.Comments = template.Comments;

            if (String.IsNullOrWhiteSpace(report.CommentsByClient))
                report.CommentsByClient = template.CommentsByClient;

            if (String.IsNullOrWhiteSpace(report.InternalComments))
                report.InternalComments = template.InternalComments;

            SaveChanges();
        }

        #endregion
        #region Workers

        /// <summary>
        /// Gets all workers for the specified daily report.
        /// </summary>
        /// <param name="report">The daily report to get records for.</param>
        /// <returns>The list of workers.</returns>
        public List<Worker> GetWorkers(DailyReport report)
        {
            var query = context.Workers
                .Include(x => x.Company)
                .Where(x => x.DailyReport.ID == report.ID);

            return Executor.GetList(query);
        }

        /// <summary>
        /// Gets the worker item with the specified ID.
        /// </summary>
        public Worker GetWorker(int id)
        {
            var query = context.Workers
                .Include(x => x.Company)
                .Where(x => x.ID == id);

            return Executor.GetFirstOrDefault(query);
        }

        /// <summary>
        /// Creates a new worker object for the specified daily report.
        /// </summary>
        /// <param name="report">The item to add the worker to.</param>
        /// <param name="company">The owner company.</param>
        /// <returns>A Worker object.</returns>
        public Worker AddWorker(DailyReport report, Company company)
        {
            var item = new Worker { Company = company };

            report.Workers.Add(item);

            return item;
        }
        
        /// <summary>
        /// Deletes the specified worker item from the database.
        /// </summary>
        /// <param name="item">The worker item to delete.</param>
        public void DeleteWorker(Worker item)
        {
            DeleteItem(item, context.Workers);
        }

        #endregion
        #region Work items

        /// <summary>
        /// Gets all work items for the specified daily report.
        /// </summary>
        /// <param name="report">The daily report to get records for.</param>
        /// <returns>The list of work items.</returns>
        public List<WorkItem> GetWorkItems(DailyReport report)
        {
            var query = context.WorkItems
                .Include(x => x.Company)
                .Include(x => x.WBSItem)
                .Where(x => x.DailyReport.ID == report.ID);

            return Executor.GetList(query);
        }

        /// <summary>
        /// Gets the work item with the specified ID.
        /// </summary>
        public WorkItem GetWorkItem(int id)
        {
            var query = context.WorkItems
                .Include(x => x.Company)
                .Include(x => x.WBSItem)
                .Where(x => x.ID == id);

            return Executor.GetFirstOrDefault(query);
        }

        /// <summary>
        /// Creates a new work item for the specified daily report.
        /// </summary>
        /// <param name="report">The item to add the work item to.</param>
        /// <param name="company">The owner company.</param>
        /// <returns>A WorkItem object.</returns>
        public WorkItem AddWorkItem(DailyReport report, Company company)
        {
            var item = new WorkItem { Company = company };

            report.WorkItems.Add(item);

            return item;
        }

        /// <summary>
        /// Deletes the specified work item from the database.
        /// </summary>
        /// <param name="item">The work item to delete.</param>
        public void DeleteWorkItem(WorkItem item)
        {
            DeleteItem(item, context.WorkItems);
        }
        
        #endregion
        #region Machine operations

        /// <summary>
        /// Gets all machine operations for the specified daily report.
        /// </summary>
        /// <param name="report">The daily report to get records for.</param>
        /// <returns>The list of machine operation of this report.</returns>
        public List<MachineOperation> GetMachineOperations(DailyReport report)
        {
            var query = context.MachineOperations
                .Include(x => x.Company)
                .Include(x => x.Machine)
                .Where(x => x.DailyReport.ID == report.ID);

            return Executor.GetList(query);
        }

        /// <summary>
        /// Gets the machine operation with the specified ID.
        /// </summary>
        public MachineOperation GetMachineOperation(int id)
        {
            var query = context.MachineOperations
                .Include(x => x.Company)
                .Include(x => x.Machine)
                .Where(x => x.ID == id);

            return Executor.GetFirstOrDefault(query);
        }

        /// <summary>
        /// Creates a new machine operation for the specified daily report.
        /// </summary>
        /// <param name="report">The item to add the machine operation to.</param>
        /// <param name="company">The owner company.</param>
        /// <returns>A MachineOperation object.</returns>
        public MachineOperation AddMachineOperation(DailyReport report, Company company)
        {
            var item = new MachineOperation { Company = company };

            report.MachineOperations.Add(item);

            return item;
        }

        /// <summary>
        /// Deletes the specified machine operation from the database.
        /// </summary>
        /// <param name="item">The machine operation to delete.</param>
        public void DeleteMachineOperation(MachineOperation item)
        {
            DeleteItem(item, context.MachineOperations);
        }

        #endregion
        #region Material deliveries

        /// <summary>
        /// Gets all material deliveries for the specified daily report.
        /// </summary>
        /// <param name="report">The daily report to get records for.</param>
        /// <returns>The list of material deliveries.</returns>
        public List<MaterialDelivery> GetMaterialDeliveries(DailyReport report)
        {
            var query = context.MaterialDeliveries
                .Include(x => x.Company)
                .Where(x => x.DailyReport.ID == report.ID);

            return Executor.GetList(query);
        }

        /// <summary>
        /// Gets the material delivery item with the specified ID.
        /// </summary>
        public MaterialDelivery GetMaterialDelivery(int id)
        {
            var query = context.MaterialDeliveries
                .Include(x => x.Company)
                .Where(x => x.ID == id);

            return Executor.GetFirstOrDefault(query);
        }

        /// <summary>
        /// Creates a new material delivery object for the specified daily report.
        /// </summary>
        /// <param name="report">The item to add the material delivery to.</param>
        /// <param name="company">The owner company.</param>
        /// <returns>A MaterialDelivery object.</returns>
        public MaterialDelivery AddMaterialDelivery(DailyReport report, Company company)
        {
            var item = new MaterialDelivery { Company = company };

            report.MaterialDeliveries.Add(item);

            return item;
        }

        /// <summary>
        /// Deletes the specified material delivery item from the database.
        /// </summary>
        /// <param name="item">The material delivery to delete.</param>
        public void DeleteMaterialDelivery(MaterialDelivery item)
        {
            DeleteItem(item, context.MaterialDeliveries);
        }
        
        #endregion
        #region Distortions

        /// <summary>
        /// Gets all distortions for the specified daily report.
        /// </summary>
        /// <param name="report">The daily report to get records for.</param>
        /// <returns>The list of distortions.</returns>
        public List<Distortion> GetDistortions(DailyReport report)
        {
            var query = context.Distortions
                .Where(x => x.DailyReportID == report.ID);

            return Executor.GetList(query);
        }

        /// <summary>
        /// Gets the distortion with the specified ID.
        /// </summary>
        public Distortion GetDistortion(int id)
        {
            var query = context.Distortions
                .Where(x => x.ID == id);

            return Executor.GetFirstOrDefault(query);
        }

        /// <summary>
        /// Creates a new distortion for the specified daily report.
        /// </summary>
        /// <param name="report">The item to add the distortion to.</param>
        /// <returns>A Distortion object.</returns>
        public Distortion AddDistortion(DailyReport report)
        {
            var item = new Distortion();

            report.Distortions.Add(item);

            return item;
        }

        /// <summary>
        /// Deletes the specified distortion from the database.
        /// </summary>
        /// <param name="item">The distortion to delete.</param>
        public void DeleteDistortion(Distortion item)
        {
            DeleteItem(item, context.Distortions);
        }

        #endregion
        #region Instructions

        /// <summary>
        /// Gets all instructions for the specified daily report.
        /// </summary>
        /// <param name="report">The daily report to get records for.</param>
        /// <returns>The list of instructions.</returns>
        public List<Instruction> GetInstructions(DailyReport report)
        {
            var query = context.Instructions
                .Where(x => x.DailyReportID == report.ID);

            return Executor.GetList(query);
        }
        
        /// <summary>
        /// Gets the instruction with the specified ID.
        /// </summary>
        public Instruction GetInstruction(int id)
        {
            var query = context.Instructions
                .Where(x => x.ID == id);

            return Executor.GetFirstOrDefault(query);
        }

        /// <summary>
        /// Creates a new instruction for the specified daily report.
        /// </summary>
        /// <param name="report">The item to add the instruction to.</param>
        /// <param name="company">The owner company.</param>
        /// <param name="employee">The employee giving the instruction.</param>
        /// <returns>An Instruction object.</returns>
        public Instruction AddInstruction(DailyReport report, Company company, Employee employee)
        {
            var item = new Instruction { Company = company, Employee = employee };

            report.Instructions.Add(item);

            return item;
        }

        /// <summary>
        /// Deletes the specified instruction from the database.
        /// </summary>
        /// <param name="item">The instruction to delete.</param>
        public void DeleteInstruction(Instruction item)
        {
            DeleteItem(item, context.Instructions);
        }

        #endregion
        #region Attachments

        /// <summary>
        /// Gets all attachment for this daily report.
        /// </summary>
        /// <param name="item">The daily report to get records for.</param>
        /// <returns>The list of attachments.</returns>
        public List<DailyReportAttachment> GetAttachments(DailyReport item)
        {
            var query = context.DailyReportAttachments
                .Where(x => x.DailyReportID == item.ID);

            return Executor.GetList(query);
        }

        /// <summary>
        /// Creates and uploads a new attachment to the database.
        /// </summary>
        /// <param name="item">The daily report to add the attachment to.</param>
        /// <param name="fileName">The attachment file name.</param>
        /// <returns>A DailyReportAttachment object or null in case of error.</returns>
        public DailyReportAttachment AddAttachment(DailyReport item, string fileName)
        {
            var file = UploadFile(fileName);

            if (file == null)
                return null;

            UploadedFiles.Add(file.ID);

            var result = new DailyReportAttachment();

            try
            {
                result.AddAttachmentData(fileName, file.ID, file.CRC);
                item.Attachments.Add(result);
                return result;
            }
            catch (Exception ex)
            {
                OnDataError(ex);
                DeleteFile(file.ID);
                UploadedFiles.Remove(file.ID);
            }

            return null;
        }

        /// <summary>
        /// Deletes the specified attachment from the database.
        /// </summary>
        /// <param name="item">The attachment to delete.</param>
        public void DeleteAttachment(DailyReportAttachment item)
        {
            if (item.GUID.HasValue)
                FilesToDelete.Add(item.GUID.Value);

            DeleteItem(item, context.DailyReportAttachments);
        }
        #endregion
        #region Photos

        /// <summary>
        /// Gets all photos for this project.
        /// </summary>
        /// <returns>The list of photos.</returns>
        public List<Photo> GetPhotos()
        {
            bool userIsClient = CanEditAsClient();

            var query = context.Photos
                .Where(x => x.ProjectID == projectID && (x.Internal == false || x.EnteredByClient == userIsClient))
                .OrderByDescending(x => x.PhotoTaken);

            return Executor.GetList(query);
        }

        /// <summary>
        /// Gets the photo with the specified ID.
        /// </summary>
        public Photo GetPhoto(int id)
        {
            var query = context.Photos
                .Where(x => x.ID == id);

            return Executor.GetFirstOrDefault(query);
        }

        /// <summary>
        /// Saves the file associated with the specified photo to the specified location.
        /// </summary>
        /// <param name="item">The photo, which's file to save.</param>
        /// <param name="fileName">The path and file to save.</param>
        public void SavePhoto(Photo item, string fileName)
        {
            try
            {
                if (System.IO.File.Exists(fileName))
                    System.IO.File.Delete(fileName);

                if (item.GUID.HasValue)
                    DownloadFile(item.GUID.Value, fileName, (uint?)item.CRC);
            }
            catch (Exception ex)
            {
                OnDataError(ex);
            }
        }
        #endregion
        #region DailyReportPhotos

        /// <summary>
        /// Gets all daily report photo relationships from the database.
        /// </summary>
        /// <param name="report">The daily report to get records for.</param>
        /// <returns>The list of daily report photos.</returns>
        public List<Photo> GetPhotos(DailyReport report)
        {
            var query = context.Photos
                .Where(i => i.DailyReports.Any(x => x.ID == report.ID));

            return Executor.GetList(query);
        }

        /// <summary>
        /// Adds a new photo to the daily report.
        /// </summary>
        /// <param name="report">The daily report.</param>
        /// <param name="photo">The photo to add.</param>
        public void AddPhotoToDailyReport(DailyReport report, Photo photo)
        {
            report.Photos.Add(photo);
        }

        /// <summary>
        /// Removes the specified photo from the daily report.
        /// </summary>
        /// <param name="report">The daily report.</param>
        /// <param name="photo">The photo to remove.</param>
        public void RemovePhotoFromDailyReport(DailyReport report, Photo photo)
        {
            report.Photos.Remove(photo);
        }

        /// <summary>
        /// Gets the data of the specified photo.
        /// </summary>
        /// <param name="photo">The photo to get the data for.</param>
        /// <returns>The photo.</returns>
        public byte[] GetPhotoFile(Photo photo)
        {
            if (photo?.GUID == null)
                return null;

            eventsEnabled = false;

            byte[] result = DownloadFile(photo.GUID.Value, (uint?)photo.CRC);

            eventsEnabled = true;

            return result;
        }

        /// <summary>
        /// Refreshes the specified photo from the database, losing all changes.
        /// </summary>
        /// <param name="photo">The photo to refresh</param>
        public void RefreshPhoto(Photo photo)
        {
            RefreshItem(photo, context.Photos);
        }
        #endregion
        #region Meetings

        /// <summary>
        /// Gets all meetings of the daily report, synchronized with the project meetings of the report day.
        /// </summary>
        /// <returns>The list of meetings.</returns>
        public List<DailyReportMeeting> GetMeetings(DailyReport report)
        {
            var drQuery = context.DailyReportMeetings.Where(x => x.DailyReportID == report.ID);
            var reportMeetings = Executor.GetList(drQuery);

            var query = context.Meetings.Where(x => x.Date == report.Day.Date && x.MeetingType.ProjectID == report.ProjectID);
            var meetings = Executor.GetList(query);

            // Updating existing Daily Report Meetings based on Meetings and adding new ones
            foreach (var item in reportMeetings.Where(x => x.MeetingID.HasValue).ToList())
            {
                var meeting = meetings.FirstOrDefault(x => x.ID == item.MeetingID);

                if (meeting == null)
                {
                    DeleteMeeting(item);
                    report.Meetings.Remove(item);
                    reportMeetings.Remove(item);
                }
                else
                {
                    item.Header = meeting.Headline;
                    item.Location = meeting.Location;
                    item.Comments = meeting.Comment;
                    item.MeetingType = meeting.MeetingType?.Name;
                    item.Time = meeting.Time;
                }
            }

            foreach (var meeting in meetings)
            {
                if (!reportMeetings.Any(x => x.MeetingID == meeting.ID))
                {
                    var newMeeting = new DailyReportMeeting
                    {
                        Header = meeting.Headline,
                        Location = meeting.Location,
                        Comments = meeting.Comment,
                        MeetingType = meeting.MeetingType?.Name,
                        Time = meeting.Time,
                        MeetingID = meeting.ID
                    };
                    report.Meetings.Add(newMeeting);
                    reportMeetings.Add(newMeeting);

                    context.DailyReportMeetings.Add(newMeeting);
                }
            }

            return reportMeetings;
        }

        /// <summary>
        /// Gets the meeting item with the specified ID.
        /// </summary>
        public DailyReportMeeting GetMeetings(int id)
        {
            var query = context.DailyReportMeetings
                .Where(x => x.ID == id);

            return Executor.GetFirstOrDefault(query);
        }

        /// <summary>
        /// Creates a new meeting object for the specified daily report.
        /// </summary>
        /// <param name="report">The item to add the meeting to.</param>
        /// <returns>A Meeting object.</returns>
        public DailyReportMeeting AddMeeting(DailyReport report)
        {
            var item = new DailyReportMeeting();
            report.Meetings.Add(item);

            context.DailyReportMeetings.Add(item);

            return item;
        }

        /// <summary>
        /// Deletes the specified meeting from the database.
        /// </summary>
        /// <param name="item">The meeting to delete.</param>
        public void DeleteMeeting(DailyReportMeeting item)
        {
            DeleteItem(item, context.DailyReportMeetings);
        }

        /// <summary>
        /// Refreshes the specified meeting item from the database, losing all changes.
        /// </summary>
        /// <param name="item">The meeting item to refresh.</param>
        public void RefreshMeeting(DailyReportMeeting item)
        {
            RefreshItem(item, context.DailyReportMeetings);
        }
        #endregion
        #region Deficiencies

        /// <summary>
        /// Gets deficiencies related to the current report.
        /// </summary>
        /// <param name="report">The current daily report.</param>
        /// <returns>The deficiency list.</returns>
        public List<Deficiency> GetDeficiencies(DailyReport report)
        {
            DateTime today = report.Day.Date;
            DateTime tomorrow = today.AddDays(1);

            var query = context.Deficiencies
                .Include(x => x.DeficiencyType)
                .Include(x => x.WBSItem)
                .Include(x => x.Occasion)
                .Include(x => x.Status)
                .Where(x => x.ProjectID == report.ProjectID && ((x.StatusDate >= today && x.StatusDate <= tomorrow) || (x.DateEntered >= today && x.DateEntered <= tomorrow)));

            if (CanEditAsClient())
                query = query.Where(x => x.EnteredByClient == true);

            query = query.OrderByDescending(x => x.DateEntered);

            return Executor.GetList(query);
        }
        
        #endregion
        #region Machines
        /// <summary>
        /// Gets all machines of this project.
        /// </summary>
        public List<Machine> GetMachines()
        {
            var query = context.Machines
                .OrderBy(i => i.Name)
                .Where(i => i.ProjectID == projectID);

            return Executor.GetList(query);
        }

        /// <summary>
        /// Gets the machine with the specified ID.
        /// </summary>
        public Machine GetMachine(int id)
        {
            var query = context.Machines
                .Where(i => i.ID == id);

            return Executor.GetFirstOrDefault(query);
        }

        /// <summary>
        /// Creates a new machine for this project and adds it to the context.
        /// </summary>
        public Machine AddMachine()
        {
            var item = new Machine { ProjectID = projectID };

            context.Machines.Add(item);
            return item;
        }

        /// <summary>
        /// Deletes the specified machine from the database.
        /// <param name="item">The machine to delete.</param>
        /// </summary>
        public void DeleteMachine(Machine item)
        {
            DeleteItem(item, context.Machines);
        }
    }
    #endregion
}
