/*
 * Adds file storage to the database controller through one IFileManager that every instance
 * shares. Each instance subscribes relay handlers to the manager's events, keeps those delegates
 * in fields and removes them in Dispose. The relays pass events on only while eventsEnabled is
 * true. Uploads reach the manager at once and return ids or FileData/ImageData descriptions. Ids
 * in FilesToDelete are deleted only after a successful SaveChanges. RevertChanges deletes the
 * files in UploadedFiles and forgets the delete queue. Both lists are set to null after use and
 * recreated by their properties when next read.
 */
using TALDAREN.Controllers.Configuration;
using TALDAREN.Controllers.Files;
using TALDAREN.Model;
using BELVOVEX.Log;
using BELVOVEX.Tools.Drawing;
using BELVOVEX.Tools.General;
using ES.WPF.Drawing;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using ErrorEventArgs = BELVOVEX.Tools.General.ErrorEventArgs;

namespace TALDAREN.Controllers
{
    public abstract class TALDARENController : DBControllerBase<TALDARENContext>
    {
        /// <summary>
        /// Ids of files stored since the last save or revert. RevertChanges deletes them from
        /// storage, and a successful save forgets them.
        /// </summary>
        private List<Guid> uploadedFiles;
        /// <summary>
        /// Ids queued for deletion. Nothing is removed from storage until SaveChanges succeeds.
        /// </summary>
        private List<Guid> filesToDelete;
        /// <summary>
        /// Static, so all controllers share one manager. Each controller receives the events of
        /// every transfer that manager performs, not only its own.
        /// </summary>
        private static IFileManager fileManager;
        /// <summary>
        /// The relay delegates are kept so Dispose can unsubscribe exactly the ones that were
        /// added.
        /// </summary>
        private EventHandler fileUploading, fileDownloading;
        private EventHandler<ItemEventArgs<Guid>> fileUploaded;
        private EventHandler<ItemEventArgs<byte[]>> fileDownloaded;
        private EventHandler<ProgressEventArgs> fileProgress;
        private EventHandler<ErrorEventArgs> fileError;
        

        public event EventHandler FileUploading;
        public event EventHandler<ItemEventArgs<Guid>> FileUploaded;

        public event EventHandler FileDownloading;
        /// <summary>
        /// Declared as a plain EventHandler. The relay passes the manager's
        /// ItemEventArgs&lt;byte[]&gt; on as its EventArgs, so handlers must cast to read the
        /// bytes.
        /// </summary>
        public event EventHandler FileDownloaded;

        public event EventHandler<ProgressEventArgs> FileProgress;

        #region Constructors

        protected TALDARENController(ConnectionManager connectionManager) : base(connectionManager) {
            uploadedFiles = new List<Guid>();
            filesToDelete = new List<Guid>();
            // The factory is asked only while the shared manager is still null. Later controllers
            // reuse the first one.
            if (fileManager == null)
                fileManager = FileManagerFactory.Instance.FileManager;

            // Each controller relays the shared manager's events to its own handlers until it is disposed.
            if (fileManager != null)
            {
                fileManager.FileUploading += fileUploading = (object sender, EventArgs e) =>
                {
                    if (eventsEnabled && (FileUploading != null))
                    {
                        // The controller, not the manager, is passed as sender.
                        FileUploading(this, e);
                    }
                };

                fileManager.FileUploaded += fileUploaded = (object sender, ItemEventArgs<Guid> e) =>
                {
                    if (eventsEnabled && FileUploaded != null)
                    {
                        FileUploaded(this, e);
                    }
                };

                fileManager.FileDownloading += fileDownloading = (object sender, EventArgs e) =>
                {
                    if (eventsEnabled && FileDownloading != null)
                    {
                        FileDownloading(this, e);
                    }
                };

                fileManager.FileDownloaded += fileDownloaded = (object sender, ItemEventArgs<byte[]> e) =>
                {
                    if (eventsEnabled && (FileDownloaded != null))
                    {
                        FileDownloaded(this, e);
                    }
                };

                fileManager.FileProgress += fileProgress = (object sender, ProgressEventArgs e) =>
                {
                    if (eventsEnabled && FileProgress != null)
                    {
                        FileProgress(this, e);
                    }
                };

                // Manager errors go through OnDataError, which logs them and raises DataError.
                fileManager.Error += fileError = (object sender, ErrorEventArgs e) =>
                {
                    if(eventsEnabled)
                        OnDataError(e.ErrorException);
                };
            }
        }

        /// <summary>
        /// Chains to the main constructor with a null connection manager.
        /// </summary>
        protected TALDARENController() : this(null) { }

        #endregion

        #region Save on changes

        #region Public methods

        public override bool SaveChanges()
        {
            OnSaving();

            // On success, queued deletions are carried out and the upload list is cleared, so a
            // later RevertChanges no longer deletes those files.
            var result = base.SaveChanges();
            if (result)
            {
                DeleteFiles();
                uploadedFiles = null;
            }

            // Saved is raised whether or not the save succeeded. Callers must check the return
            // value.
            OnSaved();
            return result;
        }

        #endregion

        #region Events

        public override void UnregisterEvents()
        {
            base.UnregisterEvents();
            
            // File events are cleared in addition to the base events. The subscriptions to the
            // file manager stay in place until Dispose.
            FileUploading = null;
            FileDownloaded = null;
            FileUploaded = null;
            FileDownloading = null;
            FileProgress = null;
        }

        public override void RevertChanges()
        {
            base.RevertChanges();
            // Reverting cancels pending deletions, so files queued for removal stay in storage.
            filesToDelete = null;
            // Files uploaded since the last save are deleted from storage, and then the list is
            // forgotten.
            if(UploadedFiles.Count > 0)
            {
                foreach(Guid fileID in UploadedFiles)
                {
                    fileManager.Delete(fileID);
                }
                uploadedFiles = null;
            }
        }
        
        #endregion

        #region IDisposable Support



        protected override void Dispose(bool disposing)
        {
            if (fileManager != null)
            {
                // The static manager outlives this controller. Without unsubscribing, it would
                // keep this instance reachable and keep calling its relays.
                fileManager.FileUploading -= fileUploading;
                fileManager.FileUploaded -= fileUploaded;
                fileManager.FileDownloading -= fileDownloading;
                fileManager.FileDownloaded -= fileDownloaded;
                fileManager.FileProgress -= fileProgress;
                fileManager.Error -= fileError;
            }
            // base.Dispose(true) calls UnregisterEvents again. Clearing already-null events a
            // second time has no effect.
            UnregisterEvents();
            base.Dispose(disposing);
        }
        #endregion

        #endregion

        #region File managment

        protected List<Guid> UploadedFiles
        {
            get
            {
                // The list is null after a save or revert. Reading this property recreates it
                // empty, so callers can always add to it.
                if (uploadedFiles == null)
                {
                    uploadedFiles = new List<Guid>();
                }
                return uploadedFiles;
            }
        }

        protected List<Guid> FilesToDelete
        {
            get
            {
                if(filesToDelete == null)
                {
                    filesToDelete = new List<Guid>();
                }
                return filesToDelete;
            }
        }
        
        protected bool DeleteFile(Guid id)
        {
            return fileManager.Delete(id);
        }

        protected Guid CopyFile(Guid id)
        {
            return fileManager.Copy(id);
        }

        protected Guid UploadFile(Stream stream)
        {
            return fileManager.Upload(stream);
        }

        /// <summary>
        /// Wczytuje zawartość pliku do bazy.
        /// </summary>
        /// <param name="array">Zawartość pliku.</param>
        /// <returns>Klasa opisująca dane pliku.</returns>
        protected FileData UploadFile(byte[] array)
        {
            Guid result = fileManager.Upload(array);
            // An empty Guid from the manager means no file was stored, and null is returned.
            if (result != Guid.Empty)
            {
                // A byte upload is described by an ImageData that carries only the id and a
                // checksum of the bytes. Name and size are left for the caller to fill in.
                var file = new ImageData()
                {
                    ID = result,
                    CRC = CRC.GetChecksum(array)
                };
                // Raised straight to this controller's subscribers, whatever eventsEnabled is.
                FileUploaded?.Invoke(this, new ItemEventArgs<Guid>(result));
                return file;
            }
            return null;
        }

        /// <summary>
        /// Wczytuje plik z wybranej lokalizacji do bazy.
        /// </summary>
        /// <param name="fileName">Lokalizacja pliku.</param>
        /// <returns>Klasa opisująca dane pliku.</returns>
        protected FileData UploadFile(string fileName)
        {
            var fileInfo = new FileInfo(fileName);
            if (fileInfo.Exists)
            {
                var array = File.ReadAllBytes(fileName);
                if (array != null)
                {
                    var result = UploadFile(array);
                    if (result != null)
                    {
                        result.FileName = fileName;
                        // Size is stored in whole kilobytes using integer division. For example,
                        // 1536 bytes gives 1 and a 900-byte file gives 0.
                        result.FileSize = (int)(fileInfo.Length / 1024);
                    }
                    return result;
                }
            }
            // A missing file returns null instead of throwing.
            return null;
        }

        /// <summary>
        /// Wczytuje obraz używając skalowania do wybranej celności.
        /// </summary>
        /// <param name="fileName">Lokalizacja pliku.</param>
        /// <param name="maxResolution">Celność.</param>
        /// <returns>Klasa zawierająca opisująca plik.</returns>
        protected ImageData UploadImageFile(string fileName, int maxResolution)
        {
            if (File.Exists(fileName))
            {                        
                System.Windows.Media.Imaging.BitmapSource bitmap;
                // maxResolution is passed to ChangeSize as both the width and the height argument.
                // The result is converted to a JPEG bitmap, and both disposable images are
                // released before the bytes are produced.
                using (var source = System.Drawing.Image.FromFile(fileName))
                using (var image = BELVOVEX.Tools.Drawing.Images.ChangeSize(source, maxResolution, maxResolution))
                    bitmap = ES.WPF.Drawing.Images.ConvertImageToBitmapSource(image, ImageFormat.Jpeg);
                // The stored bytes are the re-encoded image, so FileSize and the CRC describe the
                // scaled copy, not the original file. For example, 250,000 encoded bytes give a
                // FileSize of 244.
                var array = ES.WPF.Drawing.Images.SaveImage(bitmap);
                if (array != null)
                {
                    var result = fileManager.Upload(array);
                    if (result != Guid.Empty)
                    {
                        FileUploaded?.Invoke(this, new ItemEventArgs<Guid>(result));
                        // Width and Height come from the scaled bitmap, and its DPI values are
                        // rounded to whole numbers by Convert.ToInt32.
                        ImageData file = new ImageData()
                        {
                            ID = result,
                            FileName = fileName,
                            FileSize = array.Length / 1024,
                            Width = bitmap.PixelWidth,
                            Height = bitmap.PixelHeight,
                            HorizontalResolution = Convert.ToInt32(bitmap.DpiX),
                            VerticalResolution = Convert.ToInt32(bitmap.DpiY),
                            CRC = CRC.GetChecksum(array)
                        };
                        return file;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Pobiera zawartość pliku z bazy do wybranej lokalizacji. 
        /// </summary>
        /// <param name="fileName">Lokalizacja pliku docelowego.</param>
        /// <param name="crc">Checksum porównywania.</param>
        protected void DownloadFile(Guid id, string fileName, uint? crc = null)
        {
            // crc is passed through to the manager so it can compare it with the downloaded
            // content.
            fileManager.Download(id, fileName, crc);
        }

        protected byte[] DownloadFile(Guid id, uint? crc = null)
        {
            // An empty id returns null without contacting the manager.
            if (id == Guid.Empty)
                return null;
            return fileManager.Download(id, crc);
        }

        #endregion

        /// <summary>
        /// Usuwa zaznaczne pliki.
        /// </summary>

        private void DeleteFiles()
        {
            // Each queued id is logged and deleted.
            if (FilesToDelete.Count > 0)
            {
                foreach (var file in FilesToDelete)
                {
                    LogBook.Instance.Add($"TALDARENController: Deleting file {file.ToString()}");
                    fileManager.Delete(file);
                }
                // The queue is then dropped, so the same ids are not deleted again on the next
                // save.
                filesToDelete = null;
            }
            else
            {
                LogBook.Instance.Add("TALDARENController: No files to delete.");
            }
        }
    }
}
