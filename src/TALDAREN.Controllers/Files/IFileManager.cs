using System;
using System.IO;
using TALDAREN.DB;
using BELVOVEX.Tools.General;
using ErrorEventArgs = BELVOVEX.Tools.General.ErrorEventArgs;

namespace TALDAREN.Controllers.Files
{
    /// <summary>
    /// Descripbes a file manager that works with a file server
    /// </summary>
    public interface IFileManager
    {
        /// <summary>
        /// Gets the type of the file server.
        /// </summary>
        /// <value>
        /// The type of the file server.
        /// </value>
        FileServerType FileServerType { get; }

        /// <summary>
        /// Occurs when the file progress changes.
        /// </summary>
        event EventHandler<ProgressEventArgs> FileProgress;

        /// <summary>
        /// Occurs when an error occurs
        /// </summary>
        event EventHandler<ErrorEventArgs> Error;

        /// <summary>
        /// Occurs when a file is about to be uploaded
        /// </summary>
        event EventHandler FileUploading;

        /// <summary>
        /// Occurs when a file has been uploaded
        /// </summary>
        event EventHandler<ItemEventArgs<Guid>> FileUploaded;

        /// <summary>
        /// Occurs when a file is about to be downloaded
        /// </summary>
        event EventHandler FileDownloading;

        /// <summary>
        /// Occurs when a file as been downloaded
        /// </summary>
        event EventHandler<ItemEventArgs<byte[]>> FileDownloaded;

        /// <summary>
        /// Occurs when a file is about to be copied
        /// </summary>
        event EventHandler FileCopying;

        /// <summary>
        /// Occurs when a file has been copied
        /// </summary>
        event EventHandler<ItemEventArgs<Guid>> FileCopied;

        /// <summary>
        /// Gets a value indicating whether this instance is cached.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is cached; otherwise, <c>false</c>.
        /// </value>
        bool IsCached { get; }

        /// <summary>
        /// Unbinds the events
        /// </summary>
        void UnbindEvents();

        /// <summary>
        /// Uploads the given stream.
        /// </summary>
        /// <param name="input">The file.</param>
        /// <returns>The ID of the resulting file</returns>
        Guid Upload(Stream input);

        /// <summary>
        /// Uploads the given stream.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        /// <returns>
        /// The ID of the resulting file
        /// </returns>
        Guid Upload(byte[] buffer);

        /// <summary>
        /// Uploads the file.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns>The ID of the resulting file</returns>
        Guid Upload(string fileName);

        /// <summary>
        /// Downloads the file
        /// </summary>
        /// <param name="id">The file to download</param>
        /// <param name="crc">The CRC to check for</param>
        /// <returns>The file as a buffer, or null if failed</returns>
        byte[] Download(Guid id, uint? crc = null);

        /// <summary>
        /// Downloads the file.
        /// </summary>
        /// <param name="id">The ID of the file to download</param>
        /// <param name="fileName">The file to save the file to</param>
        /// <param name="crc">The CRC to check for</param>
        /// <returns>True of successfull</returns>
        bool Download(Guid id, string fileName, uint? crc = null);

        /// <summary>
        /// Copies the specified file server.
        /// </summary>
        /// <param name="id">The id of the file to copy.</param>
        /// <returns>The new file's ID or Guid.Empty is not successful</returns>
        Guid Copy(Guid id);

        /// <summary>
        /// Deletes the file
        /// </summary>
        /// <param name="id">The id of the file to delete</param>
        /// <returns>True if successfull</returns>
        bool Delete(Guid id);

        /// <summary>
        /// Gets the files.
        /// </summary>
        /// <returns></returns>
        string[] GetFileList();

        /// <summary>
        /// Determines whether [has connection].
        /// </summary>
        /// <returns>True if connection works</returns>
        bool CheckConnection();
    }
}
