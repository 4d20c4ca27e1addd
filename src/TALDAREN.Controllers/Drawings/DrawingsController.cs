/*
 * Manages one project's drawing data through the context, project ID and user inherited from
 * ProjectController. It covers drawings, their lettered versions, version files, attachments,
 * change entries, history, sending slips and the per-project lookup lists. Add and delete methods
 * change the context and leave saving to the caller. File content is uploaded, copied or
 * downloaded by GUID, and removals are queued in FilesToDelete. A drawing-number definition of
 * #token# placeholders and literal characters is parsed against filenames to fill in data, and is
 * filled from data to build numbers. Many failures go to OnDataError instead of being thrown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using TALDAREN.Controllers.Configuration;
using TALDAREN.Controllers.Files;
using TALDAREN.Model;
using TALDAREN.ResX;
using BELVOVEX.Tools.SystemTools;

namespace TALDAREN.Controllers.Drawings
{
	/// <summary>
	/// Every query and new lookup item is scoped by the inherited projectID. Every history entry is
	/// stamped with the current User's employee name when one is known.
	/// </summary>
	public class DrawingsController : ProjectController, IAttachmentManager<Drawing, DrawingAttachment>, IDBControllerBase
	{
		#region Constructors

		/// <summary>
		/// Both constructors only pass their arguments to ProjectController. This one also hands
		/// over an explicit ConnectionManager.
		/// </summary>
		public DrawingsController(ConnectionManager connectionManager, int projectID, string userName)
			: base(connectionManager, projectID, userName)
		{
		}

		public DrawingsController(int projectID, string userName)
			: base(projectID, userName)
		{
		}

		#endregion

		#region Rights

		/// <summary>
		/// Each Can... method checks exactly one right through the inherited HasRight, so callers
		/// can enable or disable matching UI actions.
		/// </summary>
		public bool CanEdit()
		{
			return HasRight(Rights.DrawingsEdit);
		}

		public bool CanEditOptions()
		{
			return HasRight(Rights.DrawingsOptions);
		}

		public bool CanArchive()
		{
			return HasRight(Rights.DrawingsArchive);
		}

		public bool CanDownload()
		{
			return HasRight(Rights.DrawingsDownload);
		}

		public bool CanEditSendingSlips()
		{
			return HasRight(Rights.DrawingsSendingSlips);
		}

		public bool CanPrint()
		{
			return HasRight(Rights.DrawingsPrint);
		}

		#endregion

		#region Drawings

		/// <summary>
		/// Eager-loads kind, type, versions and designer so callers can read CurrentVersion and the
		/// lookups without further queries. Number is a string, so the order is textual: "10" sorts
		/// before "2".
		/// </summary>
		public List<Drawing> GetDrawings()
		{
			var entities =
				from x in context.Drawings
					.Include(x => x.DrawingKind)
					.Include(x => x.DrawingType)
					.Include(x => x.Versions)
					.Include(x => x.Designer)
				where x.ProjectID == projectID
				orderby x.Number
				select x;

			return Executor.GetList(entities);
		}

		/// <summary>
		/// The filter is on ID alone and does not check projectID, so a drawing of another project
		/// is returned too.
		/// </summary>
		public Drawing GetDrawing(int id)
		{
			var entities =
				from x in context.Drawings
					.Include(x => x.DrawingKind)
					.Include(x => x.DrawingType)
					.Include(x => x.Versions)
					.Include(x => x.Designer)
				where x.ID == id
				select x;

			return Executor.GetFirstOrDefault(entities);
		}

		/// <summary>
		/// Loads the related rows that GetDrawings does not include, most notably History and
		/// WBSItem, for drawings the caller already holds.
		/// </summary>
		public void LoadDrawingDetails(List<Drawing> items)
		{
			// A null or empty list needs no query; without this return, an empty Contains filter
			// would still hit the database.
			if (items == null || items.Count() == 0)
				return;

			// Only the IDs are sent to the query, which turns into an IN filter over Drawings.
			var ids = items.ConvertAll(x => x.ID);

			var entities =
				from x in context.Drawings
					.Include(x => x.DrawingKind)
					.Include(x => x.DrawingType)
					.Include(x => x.Designer)
					.Include(x => x.History)
					.Include(x => x.WBSItem)
					.Include(x => x.Versions)
				where ids.Contains(x.ID)
				select x;

			// The returned list is discarded. The query is run so the context fills History,
			// WBSItem and the other navigation properties on the entities it already tracks, which
			// are the caller's objects.
			Executor.GetList(entities);
		}

		/// <summary>
		/// CreateDrawing drawing item.
		/// </summary>
		/// <remarks>This method does not savee changes to database. SaveChanges method has to be called explicitely after adding the new item.</remarks>
		public Drawing AddDrawing()
		{
			// The new drawing gets the next free numeric number. For example, existing numbers
			// "1", "2" and "7" give a start of 3 + 1 = 4, and "7" then raises it to 8.
			Drawing item = new Drawing();

			var drawings = GetDrawings();
			// Starting from the count keeps numbers above the number of drawings even when none of
			// the existing numbers are numeric.
			int drawingNumber = drawings.Count + 1;

			foreach (var d in drawings)
			{
				int number;
				// Numbers that are blank or not plain integers, such as "A-12", are skipped and
				// never raise the result.
				if (!string.IsNullOrWhiteSpace(d.Number) && int.TryParse(d.Number, out number) && number >= drawingNumber)
					drawingNumber = number + 1;
			}

			item.Number = drawingNumber.ToString();
			item.ProjectID = projectID;
			// Adding to the Drawings set makes the context insert the drawing on the next save.
			// ProjectID must already be set at that point, as it is just above.
			context.Drawings.Add(item);
			return item;
		}

		/// <summary>
		/// DeleteDrawing drawing item.
		/// </summary>
		public void DeleteDrawing(Drawing item)
		{
			// History and Versions must be loaded before they are enumerated below, otherwise
			// dependent rows could be missed.
			LoadDrawingDetails(new List<Drawing>() { item });

			// ToList takes a snapshot, so removing items while looping does not change the
			// collection being enumerated. The same reason applies to the two loops that follow.
			foreach (DrawingHistoryItem hi in item.History.ToList())
				DeleteItem(hi, context.DrawingHistoryItems);

			// DeleteDrawingVersion also queues the version's file GUIDs and removes its changes
			// and sending entries before the version itself.
			foreach (DrawingVersion v in item.Versions.ToList())
				DeleteDrawingVersion(v);

			// DeleteAttachment queues the stored file for removal before deleting the row.
			foreach (DrawingAttachment a in item.Attachments.ToList())
				DeleteAttachment(a);

			// The drawing row is removed last, after every dependent row has been handed to
			// DeleteItem.
			DeleteItem(item, context.Drawings);
		}

		/// <summary>
		/// Copies a drawing item.
		/// </summary>
		public Drawing CopyDrawing(Drawing drawing)
		{
			// Loading details first makes sure the source's WBSItem and collections are present
			// before they are copied.
			LoadDrawingDetails(new List<Drawing>() { drawing });

			// copy the item
			Drawing drawing_copy = AddDrawing();

			// copy attachments
			foreach (DrawingAttachment att in drawing.Attachments)
			{
				// Each attachment copy is a new row. Its stored content is duplicated through
				// CopyFile, so deleting either drawing later does not remove the other's file.
				DrawingAttachment att_copy = new DrawingAttachment();
				context.DrawingAttachments.Add(att_copy);
				att_copy.Description = att.Description;
				att_copy.Drawing = drawing_copy;
				att_copy.FileDate = att.FileDate;
				att_copy.FileName = att.FileName;
				att_copy.FileSize = att.FileSize;
				// An attachment without a GUID is copied as metadata only, and its copy keeps no
				// file reference.
				if (att.GUID.HasValue)
					att_copy.GUID = CopyFile(att.GUID.Value);
			}

			drawing_copy.ClientNumber = drawing.ClientNumber;
			drawing_copy.Comment = drawing.Comment;
			drawing_copy.CustomAttribute = drawing.CustomAttribute;
			drawing_copy.DateDesigned = drawing.DateDesigned;
			drawing_copy.Description = drawing.Description;
			drawing_copy.DesignedBy = drawing.DesignedBy;
			drawing_copy.Designer = drawing.Designer;
			drawing_copy.DrawingKind = drawing.DrawingKind;
			drawing_copy.DrawingType = drawing.DrawingType;
			// This overwrites the fresh number that AddDrawing picked, so the copy carries the
			// same Number as its source.
			drawing_copy.Number = drawing.Number;
			drawing_copy.Scale = drawing.Scale;
			drawing_copy.Size = drawing.Size;
			drawing_copy.WBSItem = drawing.WBSItem;

			// copy current revision
			if (drawing.CurrentVersion != null)
			{
				// Only the current version is copied; older versions, the history and sending
				// slips of the source are not.
				DrawingVersion drawingVersion = drawing.CurrentVersion;

				// The copy has no versions yet, so AddDrawingVersion gives it the index "_" and a
				// history entry. The source's Index then replaces that index below.
				DrawingVersion drawingVersion_copy = AddDrawingVersion(drawing_copy);
				drawingVersion_copy.ApprovedBy = drawingVersion.ApprovedBy;

				foreach (DrawingChange dch in drawingVersion.Changes)
				{
					DrawingChange dch_copy = AddDrawingChange(drawingVersion_copy);
					dch_copy.ChangedOn = dch.ChangedOn;
					dch_copy.Description = dch.Description;
					dch_copy.Effort = dch.Effort;
					dch_copy.Employee = dch.Employee;
				}

				drawingVersion_copy.Comment = drawingVersion.Comment;
				drawingVersion_copy.DateApproved = drawingVersion.DateApproved;
				drawingVersion_copy.DateDrawn = drawingVersion.DateDrawn;
				drawingVersion_copy.Description = drawingVersion.Description;
				drawingVersion_copy.DesignPhase = drawingVersion.DesignPhase;
				drawingVersion_copy.DesignState = drawingVersion.DesignState;
				drawingVersion_copy.DrawnBy = drawingVersion.DrawnBy;
				// Index is copied verbatim, so the copy's version shows the same letter as the
				// source, for example "C", rather than "_".
				drawingVersion_copy.Index = drawingVersion.Index;
				drawingVersion_copy.Received = drawingVersion.Received;

                // copy drawing files

                foreach (DrawingFile df in drawingVersion.Files)
                {
                    // The file row is added both to the version's Files and to the context, and
                    // each file's content is duplicated through CopyFile.
                    DrawingFile df_copy = new DrawingFile();
                    drawingVersion_copy.Files.Add(df_copy);
                    context.DrawingFiles.Add(df_copy);
                    df_copy.DrawingVersion = drawingVersion_copy;
                    df_copy.FileDate = df.FileDate;
                    df_copy.FileName = df.FileName;
                    df_copy.FileSize = df.FileSize;
                    if (df.GUID.HasValue)
                        df_copy.GUID = CopyFile(df.GUID.Value);
                    // A history entry per copied file records its name on the new drawing.
                    AddHistoryItem(drawing_copy, TALDAREN.ResX.TALDAREN.DrawingFileAdded + " (" + df_copy.FileName + ")");
                }

			}

			return drawing_copy;
		}

		/// <summary>
		/// Refreshes the given drawing item.
		/// </summary>
		/// <param name="item">the drawing object</param>
		/// <remarks>This function discards changes on current object and reloads all data from database. Make sure not to use transactions.</remarks>
		public void RefreshDrawing(Drawing item)
		{
			// The collections are reloaded separately so Versions and History also reflect the
			// database, not just the drawing's own columns.
			RefreshItem(item, context.Drawings);
			context.ReloadCollection(item, x => x.Versions);
			context.ReloadCollection(item, x => x.History);
		}

		#endregion

		#region Drawing Revisions

		/// <summary>
		/// Returns every version of one drawing with its files and change entries, not only the
		/// current one.
		/// </summary>
		public List<DrawingVersion> GetDrawingVersions(Drawing drawing)
		{
			var entities =
				from x in context.DrawingVersions
				 .Include(x => x.Files)
				 .Include(x => x.Changes)
				where x.DrawingID == drawing.ID
				select x;

			return Executor.GetList(entities);
		}
				
		/// <summary>
		/// Collects only each drawing's CurrentVersion. Drawings without a current version add
		/// nothing, so the list can be shorter than the drawing count.
		/// </summary>
		public List<DrawingVersion> GetDrawingVersions()
		{
			var result = new List<DrawingVersion>();
			foreach (Drawing drawing in GetDrawings())
				if (drawing.CurrentVersion != null)
					result.Add(drawing.CurrentVersion);
				
			return result;
		}

		/// <summary>
		/// No Includes are used here, so Files and Changes of the result are not eager-loaded by
		/// this query.
		/// </summary>
		public DrawingVersion GetDrawingVersion(int id)
		{
			IQueryable<DrawingVersion> entities =
					   from i in context.DrawingVersions where i.ID == id select i;
			return Executor.GetFirstOrDefault(entities);
		}

		/// <summary>
		/// Creates a new revision for the given drawing.
		/// </summary>
		public DrawingVersion AddDrawingVersion(Drawing drawing)
		{
			// Creates the next revision, locks the one before it and carries its phase and state
			// forward. The caller still has to save.
			DrawingVersion item = new DrawingVersion();
			
			// Read before the new item joins Versions, so this refers to the version that existed
			// beforehand.
			DrawingVersion lastVersion = drawing.CurrentVersion;

			// get next index
			string nextIndex = "_";
			// The next index follows the last item in the Versions collection order. A drawing
			// with no versions starts at "_".
			if (drawing.Versions.Count > 0)
			{
				DrawingVersion lastDrawingVersion = drawing.Versions.Last();
				string currentIndex = lastDrawingVersion.Index;
				nextIndex = GetNextIndex(currentIndex);
			}

			item.Index = nextIndex;
			// Received is stamped with the local time of creation.
			item.Received = DateTime.Now;
			drawing.Versions.Add(item);

			// copy data from last version
			if (lastVersion != null)
			{
				// Locking the previous version marks it as superseded. DeleteCurrentDrawingVersion
				// unlocks it again if the new one is removed.
				lastVersion.Locked = true;

				item.DesignPhase = lastVersion.DesignPhase;
				item.DesignState = lastVersion.DesignState;
			}

			// The back reference and the history entry are set on the same drawing whose Versions
			// received the item.
			item.Drawing = drawing;

			AddHistoryItem(drawing, TALDAREN.ResX.TALDAREN.DrawingVersionAdded);

			return item;
		}

		/// <summary>
		/// The index sequence runs "_", "A", "B" … "Z", "AA", "AB" and so on. A null index restarts
		/// at "_".
		/// </summary>
		private string GetNextIndex(string s)
		{
			if (s == null)
				return "_";

			if (s == "_")
				return "A";

			int lastIndex = s.Length - 1;
			return IncreasePartialIndex(s, lastIndex);
		}

		/// <summary>
		/// Increments the character at pos and carries to the left like an odd-based counter. "B"
		/// gives "C". "AZ": Z becomes A, then the carry turns pos 0 from A into B, giving "BA".
		/// </summary>
		private string IncreasePartialIndex(string index, int pos)
		{
			int b = Convert.ToByte(index[pos]) + 1;
			char nextChar = Convert.ToChar(b);

			StringBuilder sb = new StringBuilder(index);
			sb[pos] = nextChar;
			// Any character whose successor lies beyond 'Z', including lowercase letters, is reset
			// to 'A' and carries one position left.
			if (b > Convert.ToByte('Z'))
			{
				sb[pos] = 'A';
				// A carry out of the first position grows the index by one character: "Z" becomes
				// "AA" and "ZZ" becomes "AAA".
				if (pos <= 0)
					return "A" + sb.ToString();

				return IncreasePartialIndex(sb.ToString(), pos - 1);
			}

			return sb.ToString();
		}

		/// <summary>
		/// Deletes the current version of the given drawing.
		/// </summary>
		public void DeleteCurrentDrawingVersion(Drawing drawing)
		{
			// Versions must be loaded to decide which version becomes current once the current one
			// is gone.
			LoadDrawingDetails(new List<Drawing>() { drawing });

			// The snapshot is taken before deletion, so its order still includes the version being
			// removed.
			List<DrawingVersion> versions = new List<DrawingVersion>(drawing.Versions);

			if (versions.Count > 0)
			{
				// Nothing is deleted and no history is written when the drawing has no versions.
				DrawingVersion version = drawing.CurrentVersion;
				if (version != null)
					DeleteDrawingVersion(version);

				AddHistoryItem(drawing, TALDAREN.ResX.TALDAREN.DrawingVersionDeleted);
			}

			// The second-to-last snapshot entry is unlocked. With 3 versions, index 1 is unlocked.
			// With a single version the index is −1 and nothing changes.
			int index = versions.Count - 2;
			if (index >= 0 && index < versions.Count)
			{
				// An entry that is already deleted or detached is skipped, so that no flag is set
				// on an entity the context no longer tracks.
				if (context.Entry(versions[index]).State != EntityState.Deleted && context.Entry(versions[index]).State != EntityState.Detached)
					versions[index].Locked = false;
			}
		}

		private void DeleteDrawingVersion(DrawingVersion item)
		{
			// File content is not removed here. Each GUID is queued in FilesToDelete for the base
			// class to process.
			foreach (DrawingFile df in item.Files)
			{
                if (df.GUID.HasValue)
                    FilesToDelete.Add(df.GUID.Value);
            }

			// Changes and sending entries are removed before the version, and are copied into
			// lists first so that deleting them does not alter the enumerated collections.
			item.Changes.ToList().ForEach(x => DeleteDrawingChange(x));
			item.SendingDrawings.ToList().ForEach(x => DeleteSendingDrawing(x));

			DeleteItem(item, context.DrawingVersions);
		}

		
		/// <summary>
		/// Downloads the file into the shared temp folder under its bare file name and opens it
		/// with the shell's default program.
		/// </summary>
		public bool OpenDrawing(DrawingFile file)
		{
            // GetFileName strips any directory part of the stored name, so the file always lands
            // directly in Globals.TempPath.
            string filename = Path.Combine(Globals.TempPath, Path.GetFileName(file.FileName));
            DownloadFile(file.GUID.Value, filename, (uint?)file.CRC);

            // The program is started only if the download produced a file.
            if (File.Exists(filename))
            {
                try
                {
                    System.Diagnostics.Process.Start(filename);
                }
                catch (Exception exc)
                {
                    OnDataError(exc);
                    return false;
                }
            }
            
            // Returns false only when starting the program throws. A download that produced no
            // file still returns true.
            return true;
		}

		/// <summary>
		/// Skips files without a stored GUID. A history entry is written only when writeLog is set
		/// and the target file exists after the download.
		/// </summary>
		public void DownloadFile(DrawingFile file, string fileName, bool writeLog)
		{
			if (file.GUID == null || file.GUID == Guid.Empty)
				return;

			DownloadFile(file.GUID.Value, fileName, (uint?)file.CRC);

			// Existence of the target file is the only success check, and a missing file is
			// reported through OnDataError.
			if (File.Exists(fileName))
			{
				if (writeLog)
					AddHistoryItem(file.DrawingVersion.Drawing, string.Format(TALDAREN.ResX.TALDAREN.FileDownloaded, Path.GetFileName(fileName)));
			}
			else
				OnDataError(new Exception("Unable to load the requested data from the database."));
		}

		/// <summary>
		/// Returns the content in memory instead of writing it to disk, or null when no GUID is
		/// stored.
		/// </summary>
		public byte[] DownloadFile(DrawingFile file)
		{
			if (file.GUID == null || file.GUID == Guid.Empty)
				return null;

			return DownloadFile(file.GUID.Value, (uint?)file.CRC);
		}

		/// <summary>
		/// Writes each of the version's files into path under its bare name, joined with a
		/// backslash.
		/// </summary>
		public void DownloadFile(DrawingVersion drawingVersion, string path, bool writeLog)
		{
			foreach (DrawingFile file in drawingVersion.Files)
			{
				string fileName = path + "\\" + Path.GetFileName(file.FileName);
				DownloadFile(file, fileName, writeLog);
			}
		}

		/// <summary>
		/// Does nothing when the drawing has no current version.
		/// </summary>
		public void DownloadFile(Drawing drawing, string path, bool writeLog)
		{
			if (drawing.CurrentVersion == null)
				return;

            // The version is re-read by ID before its Files are downloaded.
            DrawingVersion drawingVersion = GetDrawingVersion(drawing.CurrentVersion.ID);

			DownloadFile(drawingVersion, path, writeLog);
		}
		

		//----------------------------------------------------
		// save drawing file
		//----------------------------------------------------

		internal bool SaveDrawingFile(string path, DrawingVersion version)
		{
			// Writes the version's files below path into nested folders for drawing kind, design
			// phase and WBS item, in that order, when each is set. Any exception stops the loop,
			// is reported and makes the method return false.
			string errorMessage = "";
			bool result = true;

			try
			{
				foreach (DrawingFile drawingFile in version.Files)
				{
					// Files without a GUID have no stored content and are skipped.
					if (drawingFile.GUID != null)
					{
						// The folder path is rebuilt for each file, starting again from the export
						// root.
						string filename = path;
						if (!filename.EndsWith("\\", StringComparison.Ordinal))
							filename += "\\";

						// Kind, phase and WBS names go through GetValidFileName before being used
						// as folder names. Folders are created on demand.
						if (version.Drawing != null)
							if (version.Drawing.DrawingKind != null && version.Drawing.DrawingKind.Name != "")
							{
								string drawingKindName = version.Drawing.DrawingKind.Name;
								drawingKindName = drawingKindName.GetValidFileName();
								if (!Directory.Exists(filename + "\\" + drawingKindName))
									Directory.CreateDirectory(filename + "\\" + drawingKindName);
								filename = filename + drawingKindName + "\\";
							}

						// The phase folder is used only when the version is linked to a drawing.
						if (version.Drawing != null)
							if (version.DesignPhase != null && version.DesignPhase.Name != "")
							{
								string designPhaseName = version.DesignPhase.Name;
								designPhaseName = designPhaseName.GetValidFileName();

								if (!Directory.Exists(filename + "\\" + designPhaseName))
									Directory.CreateDirectory(filename + "\\" + designPhaseName);
								filename = filename + designPhaseName + "\\";
							}

						// The WBS item is found by scanning all WBS items for the drawing's
						// WBSItemID, and its Name gives the folder.
						if (version.Drawing != null)
							if (version.Drawing.WBSItemID != null)
								foreach (WBSItem wbsItem in GetWBSItems())
									if (wbsItem.ID == version.Drawing.WBSItemID)
									{
										string wbsItemName = wbsItem.Name.ToString();
										wbsItemName = wbsItemName.GetValidFileName();

										if (!Directory.Exists(filename + wbsItemName))
											Directory.CreateDirectory(filename + wbsItemName);
										filename = filename + wbsItemName + "\\";
									}

						filename += drawingFile.FileName.GetValidFileName();

						string checkFilename = filename;
						int i = 2;
						// Existing files are not overwritten. "plan.pdf" becomes "plan (2).pdf",
						// then "plan (3).pdf", and so on until a free name is found.
						while (File.Exists(checkFilename))
							checkFilename = Path.ChangeExtension(filename, null) + " (" + (i++).ToString() + ")" + Path.GetExtension(filename);

						filename = checkFilename;

						// The stored CRC is passed on with the GUID to the base download.
						DownloadFile(drawingFile.GUID.Value, filename, (uint?)drawingFile.CRC);
					}
				}
			}
			catch (Exception exc)
			{
				// Only the message survives; it is wrapped in an ApplicationException before being
				// reported.
				errorMessage = exc.Message;
				result = false;
			}

			if (errorMessage != "")
				OnDataError(new ApplicationException(errorMessage));

			return result;
		}

        #endregion

        #region Drawing Versions

		/// <summary>
		/// Reloads the version's own columns and then its Files collection from the database.
		/// </summary>
		public void RefreshDrawingVersion(DrawingVersion item)
		{
			RefreshItem(item, context.DrawingVersions);
			context.ReloadCollection(item, x => x.Files);
		}

		/// <summary>
		/// Returns null without any change when the local file does not exist. Otherwise the file
		/// is uploaded and a history entry is added.
		/// </summary>
		public DrawingFile AddDrawingFile(DrawingVersion version, string fileName)
		{
			if (!File.Exists(fileName))
				return null;

			DrawingFile item = new DrawingFile();
			version.Files.Add(item);

            FileInfo fileInfo = new FileInfo(fileName);
			// The size is stored as whole units of IO.Kilobyte, with integer division dropping the
			// remainder.
			item.FileSize = (int)(fileInfo.Length / IO.Kilobyte);
			item.FileName = Path.GetFileName(fileName);
            item.FileDate = fileInfo.LastWriteTime;
            // If the upload returns null, the row is still added, but with GUID and CRC left null.
            FileData fileData = UploadFile(fileName);
            item.GUID = fileData?.ID;
            item.CRC = fileData?.CRC;
            // Recording the ID in UploadedFiles lets the base class track content uploaded during
            // this unit of work.
            if (fileData != null)
                UploadedFiles.Add(fileData.ID);

            // The history entry is written on the version's drawing, so the version must already
            // be linked to one.
            AddHistoryItem(version.Drawing, TALDAREN.ResX.TALDAREN.DrawingFileAdded + " (" + item.FileName + ")");

            return item;
		}

		/// <summary>
		/// Name and drawing are read before DeleteItem, so the history entry can still use them
		/// afterwards.
		/// </summary>
		public void DeleteDrawingFile(DrawingFile item)
		{
			string name = item.FileName;
			Drawing drawing = null;
			if (item.DrawingVersion != null)
				drawing = item.DrawingVersion.Drawing;

            // The stored content is queued for removal, as for versions and attachments.
            if (item.GUID.HasValue)
                FilesToDelete.Add(item.GUID.Value);

            DeleteItem(item, context.DrawingFiles);

			// A file that was never attached to a version gets no history entry.
			if (drawing != null)
				AddHistoryItem(drawing, TALDAREN.ResX.TALDAREN.DrawingFileDeleted + " (" + name + ").");
		}

        #endregion

        #region Attachments

        /// <summary>
        /// Filters by DrawingID only and returns attachments in database order.
        /// </summary>
        public List<DrawingAttachment> GetAttachments(Drawing item)
		{
			IQueryable<DrawingAttachment> entities = from x in context.DrawingAttachments where x.DrawingID == item.ID select x;
			return Executor.GetList(entities);
		}

		/// <summary>
		/// Returns null both when the upload yields no data and when an exception occurs. Only the
		/// exception is reported.
		/// </summary>
		public DrawingAttachment AddAttachment(Drawing item, string fileName)
		{
			try
			{
                FileData fileData = UploadFile(fileName);
                // The attachment is created and added to the drawing only after a successful
                // upload, so no row exists without content.
                if (fileData != null)
                {
                    this.UploadedFiles.Add(fileData.ID);
                    var result = new DrawingAttachment();
                    result.AddAttachmentData(fileName, fileData.ID, fileData.CRC);
                    item.Attachments.Add(result);
                    return result;
                }
            }
			
			catch (Exception exc)
			{
				OnDataError(exc);
			}

			return null;
		}

		/// <summary>
		/// The stored content is queued before the row is deleted.
		/// </summary>
		public void DeleteAttachment(DrawingAttachment item)
		{
            if (item.GUID.HasValue)
                FilesToDelete.Add(item.GUID.Value);

            DeleteItem(item, context.DrawingAttachments);
		}
		#endregion

		#region Revision Changes

		/// <summary>
		/// Returns the change entries of one version, matched through the version's ID.
		/// </summary>
		public List<DrawingChange> GetDrawingChanges(DrawingVersion drawing)
		{
			IQueryable<DrawingChange> entities =
					   from x in context.DrawingChanges where x.DrawingVersion.ID == drawing.ID select x;

			return Executor.GetList(entities);
		}

		/// <summary>
		/// Returns change entries across all versions of a drawing, grouped by version name and
		/// then by date.
		/// </summary>
		public List<DrawingChange> GetDrawingChanges(Drawing drawing)
		{
			IOrderedQueryable<DrawingChange> entities =
					   from i in context.DrawingChanges where i.DrawingVersion.Drawing.ID == drawing.ID orderby i.DrawingVersion.Name, i.ChangedOn select i;
			return Executor.GetList(entities);
		}

		/// <summary>
		/// Only adds the entry to the version's Changes; the caller fills in the fields.
		/// </summary>
		public DrawingChange AddDrawingChange(DrawingVersion version)
		{
			DrawingChange item = new DrawingChange();
			version.Changes.Add(item);
			return item;
		}

		public void DeleteDrawingChange(DrawingChange item)
		{
			DeleteItem(item, context.DrawingChanges);
		}

		#endregion

		#region History

		/// <summary>
		/// Returns the history entries of one drawing in database order.
		/// </summary>
		public List<DrawingHistoryItem> GetHistory(Drawing drawing)
		{

			var entities =
					   from i in context.DrawingHistoryItems
					   where i.Drawing.ID == drawing.ID
					   select i;
			return Executor.GetList(entities);
		}

		/// <summary>
		/// Stamps the entry with local time and the current employee's name, then appends it to the
		/// drawing's History so it is saved with the drawing.
		/// </summary>
		public DrawingHistoryItem AddHistoryItem(Drawing drawing, string action)
		{
			DrawingHistoryItem item = new DrawingHistoryItem();

			item.Date = DateTime.Now;
			// Without a user or an employee, the entry is kept, but its Employee field is left
			// unset.
			if (User != null)
				if (User.Employee != null)
					item.Employee = User.Employee.Name;

			item.Action = action;

			drawing.History.Add(item);
			return item;
		}

		#endregion

		#region Sending Items

		/// <summary>
		/// Like LoadDrawingDetails, runs only to load SendingDrawings for slips the context already
		/// tracks, and discards the result.
		/// </summary>
		public void LoadSendingItemsDetails(List<SendingItem> items)
		{
			if (items == null || items.Count() == 0)
				return;

			var ids = items.ConvertAll(x => x.ID);

			var entities =
				from x in context.SendingItems
					.Include(x => x.SendingDrawings)
				where ids.Contains(x.ID)
				select x;

			Executor.GetList(entities);
		}

		/// <summary>
		/// Returns every slip of the project, both incoming and outgoing.
		/// </summary>
		public List<SendingItem> GetSendingItems()
		{
			IQueryable<SendingItem> entities =
					   from i in context.SendingItems where i.ProjectID == projectID select i;

			return Executor.GetList(entities);
		}

		/// <summary>
		/// Creates an outgoing slip sent now by the current employee and adds it to the context.
		/// </summary>
		public OutgoingSendingItem AddOutgoingSendingItem()
		{
			OutgoingSendingItem item = new OutgoingSendingItem { ProjectID = projectID };

			if (User.Employee != null)
				item.SentBy = User.Employee.Name;
			item.SentOn = DateTime.Now;

			context.SendingItems.Add(item);
			return item;
		}

		/// <summary>
		/// Builds a reply to an incoming slip. Sender and recipient are swapped, the medium,
		/// number, text and drawing lines are copied, and the send time is set to now.
		/// </summary>
		public OutgoingSendingItem AddOutgoingSendingItem(IncomingSendingItem oldItem)
		{
			OutgoingSendingItem item = AddOutgoingSendingItem();

			// Each drawing line is a new row pointing to the same Drawing; the old slip's lines
			// stay untouched.
			item.Medium = oldItem.Medium;

			foreach (SendingDrawing drawingOld in oldItem.SendingDrawings)
			{
				SendingDrawing drawing = new SendingDrawing();
				
				drawing.Amount = drawingOld.Amount;
				drawing.Comment = drawingOld.Comment;
				drawing.Drawing = drawingOld.Drawing;
				drawing.Format = drawingOld.Format;

				item.SendingDrawings.Add(drawing);
			}

			item.SendingNumber = oldItem.SendingNumber;
			// Swapping overrides the SentBy that the base overload took from the current employee.
			item.SentBy = oldItem.SentTo;
			item.SentOn = DateTime.Now;
			item.SentTo = oldItem.SentBy;
			item.Text = oldItem.Text;

			return item;
		}

		public IncomingSendingItem AddIncomingSendingItem()
		{
			IncomingSendingItem item = new IncomingSendingItem { ProjectID = projectID };

			if (User.Employee != null)
				item.SentTo = User.Employee.Name;
			item.SentOn = DateTime.Now;

			context.SendingItems.Add(item);
			return item;
		}

		/// <summary>
		/// Registers an incoming slip as the answer to an outgoing one, with the same field copying
		/// and swapping as the outgoing reply.
		/// </summary>
		public IncomingSendingItem AddIncomingSendingItem(OutgoingSendingItem oldItem)
		{
			IncomingSendingItem item = AddIncomingSendingItem();

			item.Medium = oldItem.Medium;

			foreach (SendingDrawing drawingOld in oldItem.SendingDrawings)
			{
				SendingDrawing drawing = new SendingDrawing();
				
				drawing.Amount = drawingOld.Amount;
				drawing.Comment = drawingOld.Comment;
				drawing.Drawing = drawingOld.Drawing;
				drawing.Format = drawingOld.Format;

				item.SendingDrawings.Add(drawing);
			}

			item.SendingNumber = oldItem.SendingNumber;
			item.SentBy = oldItem.SentTo;
			item.SentOn = DateTime.Now;
			item.SentTo = oldItem.SentBy;
			item.Text = oldItem.Text;

			// When the outgoing slip expected a response, this also marks the response as received
			// now, by the current employee when known.
			if (oldItem.IsResponseNeeded)
			{
				if (User.Employee != null)
					oldItem.ResponseReceivedBy = User.Employee.Name;
				oldItem.ResponseReceived = DateTime.Now;
			}

			return item;
		}

		/// <summary>
		/// The slip's drawing lines are deleted first, from a copied list, then the slip itself.
		/// </summary>
		public void DeleteSendingItem(SendingItem item)
		{
			foreach (SendingDrawing drawing in item.SendingDrawings.ToList())
				DeleteSendingDrawing(drawing);

			DeleteItem(item, context.SendingItems);
		}

		public List<SendingDrawing> GetSendingDrawings(SendingItem item)
		{
			IQueryable<SendingDrawing> entities = from x in context.SendingDrawings where x.SendingItemID == item.ID select x;
			return Executor.GetList(entities);
		}

		/// <summary>
		/// Links the new line to the version by ID only; the version navigation property is left
		/// unset.
		/// </summary>
		public SendingDrawing AddSendingDrawing(SendingItem sendingItem, DrawingVersion version)
		{
			SendingDrawing item = new SendingDrawing { DrawingVersionID = version.ID };
			sendingItem.SendingDrawings.Add(item);
			return item;
		}

		public void DeleteSendingDrawing(SendingDrawing item)
		{
			DeleteItem(item, context.SendingDrawings);
		}

		#endregion

		#region Designers

		/// <summary>
		/// Designers are sorted by the company name they belong to.
		/// </summary>
		public List<Designer> GetDesigners()
		{
			IOrderedQueryable<Designer> entities =
					   from x in context.Designers where x.ProjectID == projectID orderby x.Company.Name select x;
			return Executor.GetList(entities);
		}

		/// <summary>
		/// The company is fetched again by ID through GetCompany, not used directly as passed.
		/// </summary>
		public Designer AddDesigner(Company company)
		{
			Designer item = new Designer { Company = GetCompany(company.ID), ProjectID = projectID };
			context.Designers.Add(item);
			return item;
		}

		public void DeleteDesigner(Designer item)
		{
			// Drawings pointing to this designer get their reference cleared before the designer
			// row is deleted, so none is left referring to it.
			IQueryable<Drawing> ent = from i in context.Drawings where i.Designer.ID == item.ID select i;
			List<Drawing> list = Executor.GetList(ent);
			foreach (Drawing r in list)
				r.Designer = null;
			
			DeleteItem(item, context.Designers);
		}

		#endregion

		#region Design Phases

		/// <summary>
		/// Design phases, states, types, kinds and custom attributes are project-scoped lists
		/// sorted by their Order value.
		/// </summary>
		public List<DesignPhase> GetDesignPhases()
		{
			IOrderedQueryable<DesignPhase> entities =
					   from i in context.DesignPhases where i.ProjectID == projectID orderby i.Order select i;
			return Executor.GetList(entities);
		}

		public DesignPhase AddDesignPhase(string name, string symbol)
		{
			DesignPhase item = new DesignPhase { Symbol = symbol, Name = name, ProjectID = projectID };
			context.DesignPhases.Add(item);
			return item;
		}

		/// <summary>
		/// As with designers, versions using the phase are detached from it before deletion.
		/// </summary>
		public void DeleteDesignPhase(DesignPhase item)
		{
			IQueryable<DrawingVersion> ent = from i in context.DrawingVersions where i.DesignPhase.ID == item.ID select i;
			List<DrawingVersion> list = Executor.GetList(ent);
			foreach (DrawingVersion r in list)
				r.DesignPhase = null;
			
			DeleteItem(item, context.DesignPhases);
		}

		#endregion

		#region Design States

		public List<DesignState> GetDesignStates()
		{
			IOrderedQueryable<DesignState> entities =
					   from i in context.DesignStates where i.ProjectID == projectID orderby i.Order select i;
			return Executor.GetList(entities);
		}

		public DesignState AddDesignState(string name, string symbol)
		{
			DesignState item = new DesignState { Symbol = symbol, Name = name, ProjectID = projectID };
			context.DesignStates.Add(item);
			return item;
		}

		/// <summary>
		/// Versions using the state are detached from it before deletion.
		/// </summary>
		public void DeleteDesignState(DesignState item)
		{
			IQueryable<DrawingVersion> ent = from i in context.DrawingVersions where i.DesignState.ID == item.ID select i;
			List<DrawingVersion> list = Executor.GetList(ent);
			foreach (DrawingVersion r in list)
				r.DesignState = null;
			
			DeleteItem(item, context.DesignStates);
		}

		#endregion

		#region Drawing Types

		public List<DrawingType> GetDrawingTypes()
		{
			IOrderedQueryable<DrawingType> entities =
					   from i in context.DrawingTypes where i.ProjectID == projectID orderby i.Order select i;
			return Executor.GetList(entities);
		}

		public DrawingType AddDrawingType(string name, string symbol)
		{
			DrawingType item = new DrawingType { Symbol = symbol, Name = name, ProjectID = projectID };
			context.DrawingTypes.Add(item);
			return item;
		}

		/// <summary>
		/// Drawings using the type are detached from it before deletion.
		/// </summary>
		public void DeleteDrawingType(DrawingType item)
		{
			IQueryable<Drawing> ent = from i in context.Drawings where i.DrawingType.ID == item.ID select i;
			List<Drawing> list = Executor.GetList(ent);
			foreach (Drawing r in list)
				r.DrawingType = null;
			
			DeleteItem(item, context.DrawingTypes);
		}

		#endregion

		#region Drawing Kinds

		public List<DrawingKind> GetDrawingKinds()
		{
			IOrderedQueryable<DrawingKind> entities =
					   from i in context.DrawingKinds where i.ProjectID == projectID orderby i.Order select i;
			return Executor.GetList(entities);
		}

		public DrawingKind AddDrawingKind(string name, string symbol)
		{
			DrawingKind item = new DrawingKind { Name = name, Symbol = symbol, ProjectID = projectID };
			context.DrawingKinds.Add(item);
			return item;
		}

		/// <summary>
		/// Drawings using the kind are detached from it before deletion.
		/// </summary>
		public void DeleteDrawingKind(DrawingKind item)
		{
			IQueryable<Drawing> ent = from i in context.Drawings where i.DrawingKind.ID == item.ID select i;
			List<Drawing> list = Executor.GetList(ent);
			foreach (Drawing r in list)
				r.DrawingKind = null;
			
			DeleteItem(item, context.DrawingKinds);
		}

		#endregion

		#region Custom Attributes

		public List<DrawingCustomAttribute> GetCustomAttributes()
		{
			IOrderedQueryable<DrawingCustomAttribute> entities =
					   from i in context.DrawingCustomAttributes where i.ProjectID == projectID orderby i.Order select i;
			return Executor.GetList(entities);
		}

		public DrawingCustomAttribute AddCustomAttribute(string name, string symbol)
		{
			DrawingCustomAttribute item = new DrawingCustomAttribute { Name = name, Symbol = symbol, ProjectID = projectID };
			context.DrawingCustomAttributes.Add(item);
			return item;
		}

		/// <summary>
		/// Drawings using the attribute are detached from it before deletion.
		/// </summary>
		public void DeleteCustomAttribute(DrawingCustomAttribute item)
		{
			IQueryable<Drawing> ent = from i in context.Drawings where i.CustomAttribute.ID == item.ID select i;
			List<Drawing> list = Executor.GetList(ent);
			foreach (Drawing r in list)
				r.CustomAttribute = null;
			
			DeleteItem(item, context.DrawingCustomAttributes);
		}

        #endregion

        #region Number

        /// <summary>
        /// Caches the project's drawing-number definition. Null means not loaded yet, so a project
        /// whose stored definition is null is queried again on each call.
        /// </summary>
        private string drawingNumberDefinition = null;

		public string GetDrawingNumberDefinition()
		{
			if (drawingNumberDefinition == null)
			{
				IQueryable<string> entities = from i in context.Projects where i.ID == projectID select i.DrawingNumberDefinition;
				drawingNumberDefinition = Executor.GetFirstOrDefault(entities);
			}

			return drawingNumberDefinition;
		}

		/// <summary>
		/// Updates the tracked project, which needs a save, and the cache. The cache is set even
		/// when no project row is found.
		/// </summary>
		public void SetDrawingNumberDefinition(string number)
		{
			IQueryable<Project> entities = from i in context.Projects where i.ID == projectID select i;
			Project project = Executor.GetFirstOrDefault(entities);
			if (project != null)
				project.DrawingNumberDefinition = number;
			drawingNumberDefinition = number;
		}

		/// <summary>
		/// Builds a number for the project's first drawing using the given definition, or returns
		/// "" when the project has no drawings.
		/// </summary>
		public string GetSampleDrawingNumber(string numberDefinition)
		{
			bool valid = DrawingNumberIsValid(numberDefinition);

			IQueryable<Drawing> entities = from i in context.Drawings where i.ProjectID == projectID select i;
			Drawing drawing = Executor.GetFirstOrDefault(entities);
			if (drawing != null)
				return getDrawingNumberFromData(drawing.CurrentVersion, numberDefinition);
			return "";
		}

		/// <summary>
		/// Walks the definition against name from position start, consuming one token or literal
		/// character per recursive call. Token matching stops at the current position. A literal
		/// mismatch, or a definition fully consumed, returns int.MinValue.
		/// </summary>
		private int FindIndex(string name, string numberDefinition, int start, bool found, List<Designer> designers, List<DrawingKind> drawingKinds, List<DrawingType> drawingTypes, List<DesignPhase> designPhases, List<DesignState> designStates)
		{
			// A true found short-circuits to start. Every recursive call below passes false.
			if (found)
				return start;

			if (numberDefinition == null || numberDefinition.Length == 0)
				return int.MinValue;

			// Lowercasing makes the token checks case-insensitive. Symbols are compared lowercase
			// as well.
			numberDefinition = numberDefinition.ToLower();

			// The first listed designer whose symbol prefixes the rest of name wins and is
			// consumed, so list order decides between overlapping symbols.
			if (numberDefinition.StartsWith("#designer#", StringComparison.Ordinal))
			{
				foreach (Designer designer in designers)
					if (name.Substring(start).ToLower().StartsWith(designer.Symbol.ToLower(), StringComparison.Ordinal))
					{
						numberDefinition = numberDefinition.Remove(0, "#designer#".Length);
						start += designer.Symbol.Length;
						return FindIndex(name, numberDefinition, start, false, designers, drawingKinds, drawingTypes, designPhases, designStates);
					}

				return start;
			}

			if (numberDefinition.StartsWith("#drawingkind#", StringComparison.Ordinal))
			{
				foreach (DrawingKind drawingKind in drawingKinds)
					if (name.Substring(start).ToLower().StartsWith(drawingKind.Symbol.ToLower(), StringComparison.Ordinal))
					{
						numberDefinition = numberDefinition.Remove(0, "#drawingkind#".Length);
						start += drawingKind.Symbol.Length;
						return FindIndex(name, numberDefinition, start, false, designers, drawingKinds, drawingTypes, designPhases, designStates);
					}

				return start;
			}

			if (numberDefinition.StartsWith("#drawingtype#", StringComparison.Ordinal))
			{
				foreach (DrawingType drawingType in drawingTypes)
					if (name.Substring(start).ToLower().StartsWith(drawingType.Symbol.ToLower(), StringComparison.Ordinal))
					{
						numberDefinition = numberDefinition.Remove(0, "#drawingtype#".Length);
						start += drawingType.Symbol.Length;
						return FindIndex(name, numberDefinition, start, false, designers, drawingKinds, drawingTypes, designPhases, designStates);
					}

				return start;
			}

			if (numberDefinition.StartsWith("#designphase#", StringComparison.Ordinal))
			{
				foreach (DesignPhase designPhase in designPhases)
					if (name.Substring(start).ToLower().StartsWith(designPhase.Symbol.ToLower(), StringComparison.Ordinal))
					{
						numberDefinition = numberDefinition.Remove(0, "#designphase#".Length);
						start += designPhase.Symbol.Length;
						return FindIndex(name, numberDefinition, start, false, designers, drawingKinds, drawingTypes, designPhases, designStates);
					}

				return start;
			}

			if (numberDefinition.StartsWith("#designstate#", StringComparison.Ordinal))
			{
				foreach (DesignState designState in designStates)
					if (name.Substring(start).ToLower().StartsWith(designState.Symbol.ToLower(), StringComparison.Ordinal))
					{
						numberDefinition = numberDefinition.Remove(0, "#designstate#".Length);
						start += designState.Symbol.Length;
						return FindIndex(name, numberDefinition, start, false, designers, drawingKinds, drawingTypes, designPhases, designStates);
					}

				return start;
			}

			if (numberDefinition.StartsWith("#wbs#", StringComparison.Ordinal))
			{
				foreach (WBSItem wbsItem in GetWBSItems())
					if (name.Substring(start).ToLower().StartsWith(wbsItem.Symbol.ToLower(), StringComparison.Ordinal))
					{
						numberDefinition = numberDefinition.Remove(0, "#wbs#".Length);
						start += wbsItem.Symbol.Length;
						return FindIndex(name, numberDefinition, start, false, designers, drawingKinds, drawingTypes, designPhases, designStates);
					}

				return start;
			}

			// Exactly six characters are read and must parse as yyMMdd, with a two-digit year.
			if (numberDefinition.StartsWith("#date#", StringComparison.Ordinal))
			{
				string datestr = name.Substring(start, 6);
				IFormatProvider ifp = new CultureInfo("de-DE");
				if (DateTime.TryParseExact(datestr, "yyMMdd", ifp, DateTimeStyles.None, out System.DateTime date))
				{
					numberDefinition = numberDefinition.Remove(0, "#date#".Length);
					start = start + 6;

					return FindIndex(name, numberDefinition, start, false, designers, drawingKinds, drawingTypes, designPhases, designStates);
				}
				else
					return start;
			}

			// #number# consumes one character and #number2# to #number4# consume two to four. The
			// characters are not checked to be digits.
			if (numberDefinition.StartsWith("#number#", StringComparison.Ordinal) ||
				numberDefinition.StartsWith("#number2#", StringComparison.Ordinal) ||
				numberDefinition.StartsWith("#number3#", StringComparison.Ordinal) ||
				numberDefinition.StartsWith("#number4#", StringComparison.Ordinal))
			{
				try
				{
					int numberLength = 1;

					if (numberDefinition.StartsWith("#number2#", StringComparison.Ordinal))
						numberLength = 2;

					if (numberDefinition.StartsWith("#number3#", StringComparison.Ordinal))
						numberLength = 3;

					if (numberDefinition.StartsWith("#number4#", StringComparison.Ordinal))
						numberLength = 4;

					string drawingNumber = name.Substring(start, numberLength);
					// "#numberX#" has the same length as #number2#, #number3# and #number4#, so it
					// removes whichever of those is present. "#number3#-" leaves "-".
					numberDefinition = numberDefinition.StartsWith("#number#", StringComparison.Ordinal) ?
						numberDefinition.Remove(0, "#number#".Length) : numberDefinition.Remove(0, "#numberX#".Length);

					start = start + numberLength;
					return FindIndex(name, numberDefinition, start, false, designers, drawingKinds, drawingTypes, designPhases, designStates);
				}
				catch
				{
					return start;
				}
			}

			// The walk always stops at #index#, returning the position where the index would
			// start.
			if (numberDefinition.StartsWith("#index#", StringComparison.Ordinal))
			{
				return start;
			}

			// Any other definition character is a literal and must match the next character of
			// name.
			if (name.Substring(start).ToLower().StartsWith(numberDefinition[0].ToString(), StringComparison.Ordinal))
			{
				numberDefinition = numberDefinition.Remove(0, 1);
				start += 1;
				return FindIndex(name, numberDefinition, start, false, designers, drawingKinds, drawingTypes, designPhases, designStates);
			}

			return int.MinValue;
		}

		/// <summary>
		/// Rebuilds Number from the stored definition for every drawing that has a current version.
		/// </summary>
		public void RefreshDrawingsNumbers()
		{
			List<Drawing> list = GetDrawings();
			for (int i = 0; i < list.Count; i++)
			{
				Drawing drawing = list[i];
				// A null result, which happens when no definition is stored, keeps the existing
				// number.
				if (drawing.CurrentVersion != null)
					drawing.Number = GetDrawingNumberFromData(drawing) ?? drawing.Number;
			}
		}

		/// <summary>
		/// Gets the predefined values for the design phase from library and adds these values to DesignPhases.
		/// </summary>
		/// <returns>List of new created DesignPhase due to the library data.</returns>
		public List<DesignPhase> AddDesignPhasesFromLibrary()
		{
			// Each call adds a new phase for every template, ordered by template name. Existing
			// phases are not checked, so calling twice creates duplicates. The three methods below
			// work the same way.
			var result = new List<DesignPhase>();

			foreach (DesignPhaseTemplate templ in context.DesignPhaseTemplates.OrderBy(x => x.Name))
			{
				DesignPhase phase = new DesignPhase();

				phase.Name = templ.Name;
				phase.Symbol = templ.Symbol;
				phase.ProjectID = projectID;
				phase.Order = templ.Order;

				context.DesignPhases.Add(phase);
				result.Add(phase);
			}

			return result;
		}

		/// <summary>
		/// Gets the predefined values for the design status(state) from library and adds these values to DesignStates.
		/// </summary>
		/// <returns>List of new created DesignState due to the library data.</returns>
		public List<DesignState> AddDesignStatesFromLibrary()
		{
			var result = new List<DesignState>();

			foreach (DesignStateTemplate templ in context.DesignStateTemplates.OrderBy(x => x.Name))
			{
				DesignState state = new DesignState();

				state.Name = templ.Name;
				state.Symbol = templ.Symbol;
				state.ProjectID = projectID;
				state.Order = templ.Order;

				context.DesignStates.Add(state);
				result.Add(state);
			}

			return result;
		}

		/// <summary>
		/// Gets the predefined values for the drawing kind from library and adds these values to DrawingKinds.
		/// </summary>
		/// <returns>List of new created DrawingKind due to the library data.</returns>
		public List<DrawingKind> AddDrawingKindsFromLibrary()
		{
			var result = new List<DrawingKind>();

			foreach (DrawingKindTemplate templ in context.DrawingKindTemplates.OrderBy(x => x.Name))
			{
				DrawingKind kind = new DrawingKind();

				kind.Name = templ.Name;
				kind.Symbol = templ.Symbol;
				kind.ProjectID = projectID;
				kind.Order = templ.Order;

				context.DrawingKinds.Add(kind);
				result.Add(kind);
			}

			return result;
		}

		/// <summary>
		/// Gets the predefined values for the drawing type from library and adds these values to DrawingTypes.
		/// </summary>
		/// <returns>List of new created DrawingType due to the library data.</returns>
		public List<DrawingType> AddDrawingTypesFromLibrary()
		{
			var result = new List<DrawingType>();

			foreach (DrawingTypeTemplate templ in context.DrawingTypeTemplates.OrderBy(x => x.Name))
			{
				DrawingType type = new DrawingType();

				type.Name = templ.Name;
				type.Symbol = templ.Symbol;
				type.ProjectID = projectID;
				type.Order = templ.Order;

				context.DrawingTypes.Add(type);
				result.Add(type);
			}

			return result;
		}

		#endregion

		#region Export

		/// <summary>
		/// Exports every drawing of the project and passes its flag on as the overload's second
		/// argument, which selects all versions or only the current one.
		/// </summary>
		public void ExportAllDrawings(string path, bool useNumberAsFileName)
		{
			ExportAllDrawings(path, useNumberAsFileName, GetDrawings());
		}

		public void ExportAllDrawings(string path, bool exportOldDrawings, IList<Drawing> drawings)
		{
			// A missing path is reported but does not return. Directory.Exists then fails for it
			// and reports again, and that check returns.
			if (String.IsNullOrEmpty(path))
			{
				OnDataError(new ArgumentNullException("path"));
			}
			if (!Directory.Exists(path))
			{
				OnDataError(new DirectoryNotFoundException());
				return;
			}

			// The trailing backslash lets SaveDrawingFile append folder and file names directly.
			if (!path.EndsWith("\\", StringComparison.Ordinal))
				path += "\\";

			for (int i = 0; i < drawings.Count; i++)
			{
				Drawing drawing = drawings[i];

				// Each drawing is exported independently, and a failure is reported by
				// SaveDrawingFile without stopping the loop.
				if (exportOldDrawings)
				{
					foreach (DrawingVersion drawingVersion in GetDrawingVersions(drawing))
						SaveDrawingFile(path, drawingVersion);
				}
				else
				{
					DrawingVersion drawingVersion = drawing.CurrentVersion;
					SaveDrawingFile(path, drawingVersion);
				}
			}
		}

		#endregion

		#region File/Drawing Number

		/// <summary>
		/// Checks only the form of a definition, not its token names. Null fails, any character
		/// invalid in file names fails, and so does an odd count of '#'.
		/// </summary>
		public bool DrawingNumberIsValid(string numberDefinition)
		{
			if (numberDefinition == null)
				return false;

			char[] invalidCharacters = Path.GetInvalidFileNameChars();
			for (int i = 0; i < invalidCharacters.Length; i++)
			{
				if (numberDefinition.Contains(invalidCharacters[i].ToString()))
					return false;
			}

			// Every token needs an opening and closing '#'. "#drawingkind#-#number3#" has four and
			// passes, while "#index" has one and fails. An empty string passes.
			int countSymbolPairs = 0;
			for (int i = 0; i < numberDefinition.Length; i++)
			{
				if (numberDefinition[i] == '#')
					countSymbolPairs++;
			}

			if (countSymbolPairs % 2 == 0)
				return true;

			return false;
		}

		/// <summary>
		/// Parses fileName against the definition and writes each recognised part onto the version
		/// or its drawing as it goes. Returns true once the definition is fully consumed, even if
		/// characters of fileName remain. Assignments made before a failure stay in place.
		/// </summary>
		public bool SetDataFromFileName(DrawingVersion version, string numberDefinition, string fileName, bool withExtension = true)
		{
			// An empty or null definition accepts any name; this is also how each successful
			// recursion ends.
			if (numberDefinition == null || numberDefinition.Length == 0)
				return true;

			// The extension is stripped only on the first call. Recursive calls pass false because
			// the remaining text is already bare.
			numberDefinition = numberDefinition.ToLower();
			if (withExtension)
				fileName = Path.GetFileNameWithoutExtension(fileName);

			// Trace with definition "#drawingkind#-#number3##index#", a kind symbol "A" and file
			// "A-012B.pdf". "A" sets the kind, '-' matches literally, "012" becomes Number and "B"
			// becomes Index, and then true is returned.
			if (numberDefinition.StartsWith("#designer#", StringComparison.Ordinal))
			{
				foreach (Designer designer in GetDesigners())
					if (!String.IsNullOrEmpty(designer.Symbol) &&
					fileName.ToLower().StartsWith(designer.Symbol.ToLower(), StringComparison.Ordinal))
					{
						version.Drawing.Designer = designer;
						numberDefinition = numberDefinition.Remove(0, "#designer#".Length);
						fileName = fileName.Remove(0, designer.Symbol.Length);
						return SetDataFromFileName(version, numberDefinition, fileName, false);
					}

				return false;
			}

			if (numberDefinition.StartsWith("#drawingkind#", StringComparison.Ordinal))
			{
				foreach (DrawingKind drawingKind in GetDrawingKinds())
					if (!String.IsNullOrEmpty(drawingKind.Symbol) &&
					fileName.ToLower().StartsWith(drawingKind.Symbol.ToLower(), StringComparison.Ordinal))
					{
						version.Drawing.DrawingKind = drawingKind;
						numberDefinition = numberDefinition.Remove(0, "#drawingkind#".Length);
						fileName = fileName.Remove(0, drawingKind.Symbol.Length);
						return SetDataFromFileName(version, numberDefinition, fileName, false);
					}

				return false;
			}

			if (numberDefinition.StartsWith("#drawingtype#", StringComparison.Ordinal))
			{
				foreach (DrawingType drawingType in GetDrawingTypes())
					if (!String.IsNullOrEmpty(drawingType.Symbol) &&
					fileName.ToLower().StartsWith(drawingType.Symbol.ToLower(), StringComparison.Ordinal))
					{
						version.Drawing.DrawingType = drawingType;
						numberDefinition = numberDefinition.Remove(0, "#drawingtype#".Length);
						fileName = fileName.Remove(0, drawingType.Symbol.Length);
						return SetDataFromFileName(version, numberDefinition, fileName, false);
					}

				return false;
			}

			if (numberDefinition.StartsWith("#designphase#", StringComparison.Ordinal))
			{
				foreach (DesignPhase designPhase in GetDesignPhases())
					if (!String.IsNullOrEmpty(designPhase.Symbol) &&
					fileName.ToLower().StartsWith(designPhase.Symbol.ToLower(), StringComparison.Ordinal))
					{
						version.DesignPhase = designPhase;
						numberDefinition = numberDefinition.Remove(0, "#designphase#".Length);
						fileName = fileName.Remove(0, designPhase.Symbol.Length);
						return SetDataFromFileName(version, numberDefinition, fileName, false);
					}

				return false;
			}

			if (numberDefinition.StartsWith("#designstate#", StringComparison.Ordinal))
			{
				foreach (DesignState designState in GetDesignStates())
					if (!String.IsNullOrEmpty(designState.Symbol) &&
					fileName.ToLower().StartsWith(designState.Symbol.ToLower(), StringComparison.Ordinal))
					{
						version.DesignState = designState;
						numberDefinition = numberDefinition.Remove(0, "#designstate#".Length);
						fileName = fileName.Remove(0, designState.Symbol.Length);
						return SetDataFromFileName(version, numberDefinition, fileName, false);
					}

				return false;
			}

			if (numberDefinition.StartsWith("#wbs#", StringComparison.Ordinal))
			{
				foreach (WBSItem wbsItem in GetWBSItems())
					if (!String.IsNullOrEmpty(wbsItem.Symbol) &&
					fileName.ToLower().StartsWith(wbsItem.Symbol.ToLower(), StringComparison.Ordinal))
					{
						version.Drawing.WBSItemID = wbsItem.ID;
						numberDefinition = numberDefinition.Remove(0, "#wbs#".Length);
						fileName = fileName.Remove(0, wbsItem.Symbol.Length);
						return SetDataFromFileName(version, numberDefinition, fileName, false);
					}

				return false;
			}

			if (numberDefinition.StartsWith("#date#", StringComparison.Ordinal))
			{
				// Math.Min keeps Substring in range, so names shorter than six characters fail the
				// parse instead of throwing.
				string datestr = fileName.Substring(0, Math.Min(6, fileName.Length));
				IFormatProvider ifp = new CultureInfo("de-DE");
				if (DateTime.TryParseExact(datestr, "yyMMdd", ifp, DateTimeStyles.None, out System.DateTime date))
				{
					version.DateDrawn = date;
					numberDefinition = numberDefinition.Remove(0, "#date#".Length);
					fileName = fileName.Remove(0, 6);
					return SetDataFromFileName(version, numberDefinition, fileName, false);
				}
				else
					return false;
			}

			// The digits are stored as text, so "012" keeps its leading zero in Number. A name too
			// short for the length throws inside the try and yields false.
			if (numberDefinition.StartsWith("#number#", StringComparison.Ordinal) ||
				numberDefinition.StartsWith("#number2#", StringComparison.Ordinal) ||
				numberDefinition.StartsWith("#number3#", StringComparison.Ordinal) ||
				numberDefinition.StartsWith("#number4#", StringComparison.Ordinal))
			{
				try
				{
					int numberLength = 1;

					if (numberDefinition.StartsWith("#number2#", StringComparison.Ordinal))
						numberLength = 2;
					else
						if (numberDefinition.StartsWith("#number3#", StringComparison.Ordinal))
						numberLength = 3;
					else
						if (numberDefinition.StartsWith("#number4#", StringComparison.Ordinal))
						numberLength = 4;


					string drawingNumber = fileName.Substring(0, numberLength);
					version.Drawing.Number = drawingNumber;
					numberDefinition = numberDefinition.StartsWith("#number#", StringComparison.Ordinal) ?
						numberDefinition.Remove(0, "#number#".Length) : numberDefinition.Remove(0, "#numberX#".Length);
					fileName = fileName.Remove(0, numberLength);

					return SetDataFromFileName(version, numberDefinition, fileName, false);
				}
				catch
				{
					return false;
				}
			}

			// The index is always one character. An empty remainder skips this branch and falls
			// through to the literal comparison.
			if (numberDefinition.StartsWith("#index#", StringComparison.Ordinal) && fileName.Length > 0)
			{
				string index = fileName.Substring(0, 1);
				version.Index = index;
				numberDefinition = numberDefinition.Remove(0, "#index#".Length);
				fileName = fileName.Remove(0, index.Length);
				return SetDataFromFileName(version, numberDefinition, fileName, false);
			}

			// Literal definition characters must match fileName case-insensitively, since both
			// sides are lowercase here.
			if (fileName.ToLower().StartsWith(numberDefinition[0].ToString(), StringComparison.Ordinal))
			{
				numberDefinition = numberDefinition.Remove(0, 1);
				fileName = fileName.Remove(0, 1);
				return SetDataFromFileName(version, numberDefinition, fileName, false);
			}

			return false;
		}

		/// <summary>
		/// Validates against the project's stored definition.
		/// </summary>
		public bool CheckFileName(string fileName, out string errorMessage)
		{
			return CheckFileName(fileName, GetDrawingNumberDefinition(), out errorMessage);
		}

		/// <summary>
		/// Runs the same walk as SetDataFromFileName without assigning anything, and reports the
		/// first mismatch through errorMessage. Returns true once the definition is consumed, even
		/// if name characters remain.
		/// </summary>
		public bool CheckFileName(string fileName, string numberDefinition, out string errorMessage, bool withExtension = true)
		{
			errorMessage = "";

			if (numberDefinition == null || numberDefinition.Length == 0)
				return true;

			// Running out of name while definition remains ends here with a mismatch message. This
			// check also guarantees that the index and literal branches below always have a
			// character to read.
			if (fileName.Length == 0)
			{
				errorMessage = "Dateiname und Plannummerndefinition stimmen nicht überein.";
				return false;
			}

			numberDefinition = numberDefinition.ToLower();
			if (withExtension)
				fileName = Path.GetFileNameWithoutExtension(fileName);

			// Symbol lists are read from the database again on each recursive call that meets
			// their token.
			if (numberDefinition.StartsWith("#designer#", StringComparison.Ordinal))
			{
				foreach (Designer designer in GetDesigners())
					if (!String.IsNullOrEmpty(designer.Symbol) &&
					fileName.ToLower().StartsWith(designer.Symbol.ToLower(), StringComparison.Ordinal))
					{
						numberDefinition = numberDefinition.Remove(0, "#designer#".Length);
						fileName = fileName.Remove(0, designer.Symbol.Length);
						return CheckFileName(fileName, numberDefinition, out errorMessage, false);
					}

				errorMessage = errorMessage + "Der Planer kann nicht zugeordnet werden.";
				return false;
			}

			if (numberDefinition.StartsWith("#drawingkind#", StringComparison.Ordinal))
			{
				foreach (DrawingKind drawingKind in GetDrawingKinds())
					if (!String.IsNullOrEmpty(drawingKind.Symbol) &&
					fileName.ToLower().StartsWith(drawingKind.Symbol.ToLower(), StringComparison.Ordinal))
					{
						numberDefinition = numberDefinition.Remove(0, "#drawingkind#".Length);
						fileName = fileName.Remove(0, drawingKind.Symbol.Length);
						return CheckFileName(fileName, numberDefinition, out errorMessage, false);
					}

				errorMessage = errorMessage + "Die Planart kann nicht zugeordnet werden.";
				return false;
			}

			if (numberDefinition.StartsWith("#drawingtype#", StringComparison.Ordinal))
			{
				foreach (DrawingType drawingType in GetDrawingTypes())
					if (!String.IsNullOrEmpty(drawingType.Symbol) && 
					fileName.ToLower().StartsWith(drawingType.Symbol.ToLower(), StringComparison.Ordinal))
					{
						numberDefinition = numberDefinition.Remove(0, "#drawingtype#".Length);
						fileName = fileName.Remove(0, drawingType.Symbol.Length);
						return CheckFileName(fileName, numberDefinition, out errorMessage, false);
					}

				errorMessage = errorMessage + "Der Plantyp kann nicht zugeordnet werden.";
				return false;
			}

			if (numberDefinition.StartsWith("#designphase#", StringComparison.Ordinal))
			{
				foreach (DesignPhase designPhase in GetDesignPhases())
					if (!String.IsNullOrEmpty(designPhase.Symbol) && 
					fileName.ToLower().StartsWith(designPhase.Symbol.ToLower(), StringComparison.Ordinal))
					{
						numberDefinition = numberDefinition.Remove(0, "#designphase#".Length);
						fileName = fileName.Remove(0, designPhase.Symbol.Length);
						return CheckFileName(fileName, numberDefinition, out errorMessage, false);
					}

				errorMessage = errorMessage + "Der Planungsphase kann nicht zugeordnet werden.";
				return false;
			}

			if (numberDefinition.StartsWith("#designstate#", StringComparison.Ordinal))
			{
				foreach (DesignState designState in GetDesignStates())
					if (!String.IsNullOrEmpty(designState.Symbol) && 
					fileName.ToLower().StartsWith(designState.Symbol.ToLower(), StringComparison.Ordinal))
					{
						numberDefinition = numberDefinition.Remove(0, "#designstate#".Length);
						fileName = fileName.Remove(0, designState.Symbol.Length);
						return CheckFileName(fileName, numberDefinition, out errorMessage, false);
					}

				errorMessage = errorMessage + "Der Planungsstatus kann nicht zugeordnet werden.";
				return false;
			}

			if (numberDefinition.StartsWith("#wbs#", StringComparison.Ordinal))
			{
				foreach (WBSItem wbsItem in GetWBSItems())
					if (!String.IsNullOrEmpty(wbsItem.Symbol) && 
					fileName.ToLower().StartsWith(wbsItem.Symbol.ToLower(), StringComparison.Ordinal))
					{
						numberDefinition = numberDefinition.Remove(0, "#wbs#".Length);
						fileName = fileName.Remove(0, wbsItem.Symbol.Length);
						return CheckFileName(fileName, numberDefinition, out errorMessage, false);
					}

				errorMessage = errorMessage + "Ebene 1 kann nicht zugeordnet werden.";
				return false;
			}

			if (numberDefinition.StartsWith("#date#", StringComparison.Ordinal))
			{
				string datestr = fileName.Substring(0, Math.Min(6, fileName.Length));
				IFormatProvider ifp = new CultureInfo("de-DE");
				if (DateTime.TryParseExact(datestr, "yyMMdd", ifp, DateTimeStyles.None, out System.DateTime date))
				{
					numberDefinition = numberDefinition.Remove(0, "#date#".Length);
					fileName = fileName.Remove(0, 6);
					return CheckFileName(fileName, numberDefinition, out errorMessage, false);
				}
				else
				{
					errorMessage = errorMessage + "Cannot parse date value.";
					return false;
				}
			}

			if (numberDefinition.StartsWith("#number#", StringComparison.Ordinal) ||
				numberDefinition.StartsWith("#number2#", StringComparison.Ordinal) ||
				numberDefinition.StartsWith("#number3#", StringComparison.Ordinal) ||
				numberDefinition.StartsWith("#number4#", StringComparison.Ordinal))
			{
				try
				{
					int numberLength = 1;

					if (numberDefinition.StartsWith("#number2#", StringComparison.Ordinal))
						numberLength = 2;
					if (numberDefinition.StartsWith("#number3#", StringComparison.Ordinal))
						numberLength = 3;
					if (numberDefinition.StartsWith("#number4#", StringComparison.Ordinal))
						numberLength = 4;

					numberDefinition = numberDefinition.StartsWith("#number#", StringComparison.Ordinal) ?
						numberDefinition.Remove(0, "#number#".Length) : numberDefinition.Remove(0, "#numberX#".Length);
					// Remove throws when fewer than numberLength characters remain. That is caught
					// and reported as an unassignable drawing number.
					fileName = fileName.Remove(0, numberLength);

					return CheckFileName(fileName, numberDefinition, out errorMessage, false);
				}
				catch
				{
					errorMessage = errorMessage + "Die Plannummer kann nicht zugeordnet werden.";
					return false;
				}
			}

			// As in parsing, exactly one character is taken as the index.
			if (numberDefinition.StartsWith("#index#", StringComparison.Ordinal))
			{
				string index = fileName.Substring(0, 1);
				numberDefinition = numberDefinition.Remove(0, "#index#".Length);
				fileName = fileName.Remove(0, index.Length);

				return CheckFileName(fileName, numberDefinition, out errorMessage, false);
			}

			if (fileName.ToLower().StartsWith(numberDefinition[0].ToString(), StringComparison.Ordinal))
			{
				numberDefinition = numberDefinition.Remove(0, 1);
				fileName = fileName.Remove(0, 1);

				return CheckFileName(fileName, numberDefinition, out errorMessage, false);
			}

			// The messages are appended to errorMessage, but each failing branch returns
			// immediately, so it holds a single message.
			errorMessage = errorMessage + "Der Dateiname stimmt nicht mit der Plannummerndefinition überein.";
			return false;
		}

		/// <summary>
		/// Builds the number from the drawing's current version and the cached project definition.
		/// </summary>
		public string GetDrawingNumberFromData(Drawing drawing)
		{
			return getDrawingNumberFromData(drawing.CurrentVersion, GetDrawingNumberDefinition());
		}

		/// <summary>
		/// Returns null when the definition fails DrawingNumberIsValid or the first project drawing
		/// has no current version.
		/// </summary>
		public string GetDrawingNumberExample(string numberDefinition)
		{
			if (DrawingNumberIsValid(numberDefinition))
			{
				// Versions are included so CurrentVersion can be evaluated on the loaded drawing.
				Drawing drawing = context.Drawings.Include(x => x.Versions).FirstOrDefault(x => x.ProjectID == projectID);
				if (drawing != null && drawing.CurrentVersion != null)
				{
					return getDrawingNumberFromData(drawing.CurrentVersion, numberDefinition);
				}
			}

			return null;
		}

		/// <summary>
		/// Replaces each placeholder with the matching symbol or value. Placeholders without data
		/// stay in the text. Replace is case-sensitive, so only lowercase tokens are filled, unlike
		/// parsing. The definition "#drawingkind#-#number3##index#" with kind "A", Number "12" and
		/// Index "B" gives "A-012B".
		/// </summary>
		private string getDrawingNumberFromData(DrawingVersion version, string numberDefinition)
		{
			string result = numberDefinition;

			// A null definition yields null, which RefreshDrawingsNumbers treats as "keep the old
			// number".
			if (result == null)
				return null;

			try
			{
				Drawing drawing = version.Drawing;
				// The symbol comes from the designer in context.Designers that compares equal to
				// the drawing's designer.
				if (drawing.Designer != null)
				{
					foreach (Designer designer in context.Designers)
						if (designer == drawing.Designer)
							result = result.Replace("#designer#", designer.Symbol);
				}

				// The WBS symbol is used first. The WBS Name below only fills a #wbs# that is
				// still unreplaced.
				if (drawing.WBSItemID != null)
					foreach (WBSItem wbsItem in GetWBSItems())
						if (wbsItem.ID == drawing.WBSItemID)
							result = result.Replace("#wbs#", wbsItem.Symbol);
				if (drawing.DrawingKind != null)
					result = result.Replace("#drawingkind#", drawing.DrawingKind.Symbol);
				if (drawing.DrawingType != null)
					result = result.Replace("#drawingtype#", drawing.DrawingType.Symbol);
				if (version.DesignPhase != null)
					result = result.Replace("#designphase#", version.DesignPhase.Symbol);
				if (version.DesignState != null)
					result = result.Replace("#designstate#", version.DesignState.Symbol);
				if (version.DateDrawn.HasValue)
					result = result.Replace("#date#", version.DateDrawn.Value.ToString("yyMMdd"));

				if (drawing.WBSItem != null)
					result = result.Replace("#wbs#", drawing.WBSItem.Name);
				// A version index of "_" is inserted as is.
				if (version.Index != null)
					result = result.Replace("#index#", version.Index);
				
				// Only the first number token found is formatted, in the order #number#,
				// #number2#, #number3#, #number4#, and every occurrence of that token is replaced.
				if (result.Contains("#number#") ||
					result.Contains("#number2#") ||
					result.Contains("#number3#") ||
					result.Contains("#number4#"))
				{
					if (!String.IsNullOrEmpty(version.Drawing.Number))
					{
						int number = Int32.MinValue;
						// A numeric Number is zero-padded to the token's width: 12 under #number4#
						// gives "0012". Wider numbers are not cut, so 12345 stays "12345".
						if (Int32.TryParse(version.Drawing.Number, out number))
						{
							if (result.Contains("#number#"))
								result = result.Replace("#number#", number.ToString());
							else if (result.Contains("#number2#"))
								result = result.Replace("#number2#", number.ToString("00"));
							else if (result.Contains("#number3#"))
								result = result.Replace("#number3#", number.ToString("000"));
							else if (result.Contains("#number4#"))
								result = result.Replace("#number4#", number.ToString("0000"));
						}
						else
						{
							// A non-numeric Number such as "A-12" is inserted unchanged for any
							// number token.
							result = result.Replace("#number#", version.Drawing.Number);
							result = result.Replace("#number2#", version.Drawing.Number);
							result = result.Replace("#number3#", version.Drawing.Number);
							result = result.Replace("#number4#", version.Drawing.Number);
						}
					}
				}
			}
			catch (Exception exc)
			{
				// After an error, the partly replaced text is still returned.
				OnDataError(exc);
			}

			// Trimming removes spaces at the ends left by empty symbols or by the definition
			// itself.
			return result.Trim();
		}

		#endregion
	}
}
