/*
 * Reconciles attachment records with the files held by the file manager in two steps. The first
 * step only records actions. Each record with a GUID takes its file off a working copy of the
 * remote list. Records whose file is missing get an action that clears their GUID. Remote files
 * that remain unclaimed get a delete action. The second step runs the actions and saves the
 * context once. Both steps should run on the same controller, because the clear actions change
 * entities loaded by this context.
 */
using TALDAREN.Controllers.Files;
using TALDAREN.Model;
using System.Collections.Generic;
using System.Linq;

namespace TALDAREN.Controllers.Configuration {
    public class ConfigController : DBControllerBase<TALDARENContext> {
        public ConfigController() { }
        public ConfigController(ConnectionManager connectionManager) : base(connectionManager) { }

		public List<CleanupAttachmentInfo> GetFilesToCleanup() {
			var fileManager = FileManagerFactory.Instance.FileManager;
			var cleanupInfo = new List<CleanupAttachmentInfo>();

			// This is a working copy that shrinks as records claim files. Whatever is left
			// afterwards is treated as orphaned.
			List<string> remoteFileGuids = fileManager.GetFileList().ToList();
			foreach (var f in context.CompanyAttachments.Where(x => x.GUID != null))
				CheckAttachment(cleanupInfo, remoteFileGuids, f);
			foreach (var f in context.CertificateAttachments.Where(x => x.GUID != null))
				CheckAttachment(cleanupInfo, remoteFileGuids, f);
			foreach (var f in context.DailyReportAttachments.Where(x => x.GUID != null))
				CheckAttachment(cleanupInfo, remoteFileGuids, f);
			foreach (var f in context.DeficiencyAttachments.Where(x => x.GUID != null))
				CheckAttachment(cleanupInfo, remoteFileGuids, f);
			foreach (var f in context.DrawingAttachments.Where(x => x.GUID != null))
				CheckAttachment(cleanupInfo, remoteFileGuids, f);
			foreach (var f in context.EmailAttachments.Where(x => x.GUID != null))
				CheckAttachment(cleanupInfo, remoteFileGuids, f);
			foreach (var f in context.EmployeeCertificateAttachments.Where(x => x.GUID != null))
				CheckAttachment(cleanupInfo, remoteFileGuids, f); 
			foreach (var e in context.Employees.Where(x => x.GUID != null))
				CheckAttachment(cleanupInfo, remoteFileGuids, e); 
			foreach (var f in context.MeetingAttachments.Where(x => x.GUID != null))
				CheckAttachment(cleanupInfo, remoteFileGuids, f); 
			foreach (var f in context.OpportunityAttachments.Where(x => x.GUID != null))
				CheckAttachment(cleanupInfo, remoteFileGuids, f); 
			foreach (var f in context.Photos.Where(x => x.GUID != null))
				CheckAttachment(cleanupInfo, remoteFileGuids, f); 
			foreach (var f in context.ProjectAttachments.Where(x => x.GUID != null))
				CheckAttachment(cleanupInfo, remoteFileGuids, f); 
			foreach (var f in context.ModificationAttachments.Where(x => x.GUID != null))
				CheckAttachment(cleanupInfo, remoteFileGuids, f); 
			foreach (var f in context.QCItems.Where(x => x.GUID != null))
				CheckAttachment(cleanupInfo, remoteFileGuids, f); 

			// Files that no record claimed are the leftovers. For example, with remote files A, B
			// and C and records pointing at A and D, D's GUID gets cleared and B and C get
			// deleted.
			foreach (var remoteFileGuid in remoteFileGuids) {
				cleanupInfo.Add(new DeleteAttachmentFileInfo(remoteFileGuid));
			}
			return cleanupInfo;
		}

		private static void CheckAttachment(List<CleanupAttachmentInfo> actions, List<string> remoteFileGuids, IAttachment attachment) {
			// List.Remove drops only the first match. If two records share one GUID, the second
			// finds nothing left and gets its GUID cleared.
			if (!remoteFileGuids.Remove(attachment.GUID.Value.ToString())) {
				// The closure holds on to the entity. Nothing changes until Cleanup runs it, and
				// the change reaches the database only through SaveChanges in CleanupFiles.
				actions.Add(new ClearAttachmentInfo(() => { attachment.GUID = null; }));
			}
		}
		/// <summary>
		/// Counts only the actions whose Cleanup returns true. SaveChanges runs after all the
		/// actions, so that cleared GUIDs are persisted in a single call.
		/// </summary>
		public int CleanupFiles(List<CleanupAttachmentInfo> list) {
			int cnt = 0;
			var fileManager = FileManagerFactory.Instance.FileManager;

			foreach (var item in list) {
				if (item.Cleanup(fileManager))
					cnt++;
			}
			context.SaveChanges();
			return cnt;
		}
	}
}
