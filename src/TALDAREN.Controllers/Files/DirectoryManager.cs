/*
 * Stores files as plain files in one directory, each under a newly generated GUID with no
 * extension. Uploads and downloads copy data in 2048-byte blocks and raise the base class's
 * progress event after each block, stopping when a subscriber sets Cancel. Each transfer is
 * wrapped in start and finish events. Failures are reported through the Error event, and the
 * method then returns Guid.Empty, false or null. Copy duplicates a stored file under a new GUID,
 * and CheckConnection tests that the folder exists and that its access rules can be read.
 */
using System;
using System.IO;

using TALDAREN.DB;

namespace TALDAREN.Controllers.Files;

/// <summary>
/// Summary for DirectoryManager
/// </summary>
internal class DirectoryManager : FileManagerBase
{
    private readonly string path;

    #region Constructors (1) 

    /// <summary>
    /// Initializes a new instance of the <see cref="DirectoryManager"/> class.
    /// </summary>
    /// <param name="path">Sets the path where the data is stored</param>
    public DirectoryManager(string path)
    {
        this.path = path;
    }

    #endregion Constructors 

    /// <summary>
    /// Uploads the specified input.
    /// </summary>
    /// <param name="input">The input.</param>
    /// <returns>System identifier</returns>
    public override Guid Upload(Stream input)
    {
        OnFileUploading();
        //Create a unique file name
        var id = Guid.NewGuid();
        // Names are built with a backslash separator, and new GUIDs are drawn until the name is
        // unused.
        var fileName = path + "\\" + id.ToString();
        while (File.Exists(fileName))
        {
            id = Guid.NewGuid();
            fileName = path + "\\" + id.ToString();
        }

        var size = 2048;
        var buffer = new byte[size];

        // Reading Length requires a seekable stream.
        var length = input.Length;
        long position = 0;

        try
        {
            using (var output = new FileStream(fileName, System.IO.FileMode.Create))
            {
                int bytesRead = input.Read(buffer, 0, size);
                while (bytesRead != 0)
                {
                    output.Write(buffer, 0, bytesRead);
                    bytesRead = input.Read(buffer, 0, size);
                    position += bytesRead;
                    // An empty input never enters the loop, so a zero length is never used as a
                    // divisor.
                    var cancel = OnProgress(Convert.ToInt32((position * 100) / length));
                    if (cancel)
                    {
                        // On cancel, listeners receive Guid.Empty; returning from inside the using
                        // block closes the output stream.
                        OnFileUploaded(Guid.Empty);
                        return Guid.Empty;
                    }
                }
            }
            OnFileUploaded(id);
        }
        catch (Exception ex)
        {
            OnError(ex);
            id = Guid.Empty;
        }

        return id;
    }

    /// <summary>
    /// Uploads the specified input.
    /// </summary>
    /// <param name="buffer">The input.</param>
    /// <returns>System identifier</returns>
    public override Guid Upload(byte[] buffer)
    {
        OnFileUploading();

        Guid id = Guid.NewGuid();
        var fileName = path + "\\" + id.ToString();
        while (File.Exists(fileName))
        {
            id = Guid.NewGuid();
            fileName = path + "\\" + id.ToString();
        }

        var size = 2048;
        var block = new byte[size];

        var length = buffer.Length;
        long position = 0;

        try
        {
            using (var input = new MemoryStream(buffer))
            {
                using (var output = new FileStream(fileName, System.IO.FileMode.Create))
                {
                    int bytesRead = input.Read(block, 0, size);
                    while (bytesRead != 0)
                    {
                        output.Write(block, 0, bytesRead);
                        bytesRead = input.Read(block, 0, size);
                        position += bytesRead;
                        // Progress here adds one block size to the position before dividing by the
                        // buffer length.
                        var cancel = OnProgress(Convert.ToInt32(((position + size) * 100) / length));
                        if (cancel)
                        {
                            OnFileUploaded(Guid.Empty);
                            return Guid.Empty;
                        }
                    }
                }
            }
            OnFileUploaded(id);
        }
        catch (Exception ex)
        {
            OnError(ex);
            id = Guid.Empty;
        }

        return id;
    }

    /// <summary>
    /// Uploads the specified file name.
    /// </summary>
    /// <param name="fileName">File name.</param>
    /// <returns>System identifier</returns>
    public override Guid Upload(string fileName)
    {
        OnFileUploading();

        // The length is taken from FileInfo, so the source file must exist before copying starts.
        FileInfo info = new FileInfo(fileName);

        //Create a unique file name
        var id = Guid.NewGuid();
        var outputName = path + "\\" + id.ToString();
        while (File.Exists(outputName))
        {
            id = Guid.NewGuid();
            outputName = path + "\\" + id.ToString();
        }

        var size = 2048;
        var buffer = new byte[size];

        long length = info.Length;
        long position = 0;

        try
        {
            using (var input = info.OpenRead())
            {
                using (var output = new FileStream(outputName, System.IO.FileMode.Create))
                {
                    int bytesRead = input.Read(buffer, 0, size);
                    while (bytesRead != 0)
                    {
                        output.Write(buffer, 0, bytesRead);
                        bytesRead = input.Read(buffer, 0, size);
                        position += bytesRead;
                        // A cancelled upload returns Guid.Empty after FileUploaded has reported
                        // that empty ID.
                        var cancel = OnProgress(Convert.ToInt32((position * 100) / length));
                        if (cancel)
                        {
                            OnFileUploaded(Guid.Empty);
                            return Guid.Empty;
                        }
                    }
                }
            }
            OnFileUploaded(id);
        }
        catch (Exception ex)
        {
            OnError(ex);
            id = Guid.Empty;
        }
        return id;
    }

    /// <summary>
    /// Downloads the specified id.
    /// </summary>
    /// <param name="id">System identifier</param>
    /// <param name="fileName">File name.</param> 
    /// <param name="crc">ignored for directory transfer</param>
    /// <returns>Indicator for success</returns>
    override public bool Download(Guid id, string fileName, uint? crc = null)
    {
        //Delete the file if it exists
        if (File.Exists(fileName))
            File.Delete(fileName);

        // Any existing target file has already been deleted, even if the stored file turns out to
        // be missing below.
        OnFileDownloading();
        var inputName = path + "\\" + id.ToString();
        var info = new FileInfo(inputName);

        if (!info.Exists)
        {
            // A missing stored file returns false without raising Error or FileDownloaded.
            return false;
        }

        var size = 2048;
        var buffer = new byte[size];

        var length = info.Length;
        long position = 0;

        try
        {
            using (var input = info.OpenRead())
            {
                // FileMode.Create replaces the target if it reappeared after the earlier delete.
                using (var output = new FileStream(fileName, System.IO.FileMode.Create))
                {
                    int bytesRead = input.Read(buffer, 0, size);
                    while (bytesRead != 0)
                    {
                        output.Write(buffer, 0, bytesRead);
                        bytesRead = input.Read(buffer, 0, size);
                        position += bytesRead;
                        var cancel = OnProgress(Convert.ToInt32((position * 100) / length));
                        if (cancel)
                        {
                            OnFileDownloaded(null);
                            return false;
                        }
                    }
                }
            }
            // This overload reports a null buffer on success as well, because the data goes to a
            // file.
            OnFileDownloaded(null);
            return true;
        }
        catch (Exception ex)
        {
            OnError(ex);
            return false;
        }
    }

    /// <summary>
    /// Downloads the specified id.
    /// </summary>
    /// <param name="id">The id.</param>
    /// <param name="crc">ignored for directory transfer</param> 
    /// <returns>The data of the file as an Array of bytes.</returns>
    override public byte[] Download(Guid id, uint? crc = null)
    {
        OnFileDownloading();

        //Get needed files
        var inputName = Path.Combine(path, id.ToString());
        FileInfo info = new FileInfo(inputName);

        if (!info.Exists)
        {
            // Unlike the file-path overload, a missing file is reported through Error with a
            // FileNotFoundException.
            OnError(new FileNotFoundException(string.Format(ResX.TALDAREN.FileNotFound, info.FullName)));
            return null;
        }

        //Variables needed to read the file
        var size = 2048;
        var buffer = new byte[size];

        var length = info.Length;
        long position = 0;

        try
        {
            using (var input = info.OpenRead())
            {
                // The memory stream's capacity is set to the file length, cast to int.
                using (var output = new MemoryStream((int)length))
                {
                    int bytesRead = input.Read(buffer, 0, size);
                    while (bytesRead != 0)
                    {
                        output.Write(buffer, 0, bytesRead);
                        bytesRead = input.Read(buffer, 0, size);
                        position += bytesRead;
                        var cancel = OnProgress(Convert.ToInt32((position * 100) / length));
                        if (cancel)
                        {
                            OnFileDownloaded(null);
                            return null;
                        }
                    }
                    var res = output.ToArray();
                    OnFileDownloaded(res);
                    return res;
                }
            }
        }
        catch (Exception ex)
        {
            OnError(ex);
            return null;
        }
    }

    /// <summary>
    /// Deletes the specified id.
    /// </summary>
    /// <param name="id">The id.</param>
    /// <returns>Indicator for success</returns>
    override public bool Delete(Guid id)
    {
        var fileName = Path.Combine(path, id.ToString());

        try
        {
            //Delete file
            FileInfo info = new FileInfo(fileName);
            // Deleting a file that does not exist still counts as success.
            if (info.Exists)
            {
                info.Delete();
            }
            return true;
        }
        catch (Exception ex)
        {
            OnError(ex);
            return false;
        }
    }

    /// <summary>
    /// Checks the connection.
    /// </summary>
    /// <returns>true when the connection was checked successfully</returns> 
    override public bool CheckConnection()
    {
        try
        {
            var dir = new DirectoryInfo(path);
            if (!dir.Exists)
            {
                return false;
            }

            // Reading the access rules serves as a permission probe; it throws when they cannot be
            // read, which reports an error and returns false.
            dir.GetAccessControl();
            return true;
        }
        catch (Exception ex)
        {
            OnError(new ApplicationException(ResX.TALDAREN.CheckingServerConnections + ":" + Environment.NewLine + ex.Message));
        }
        return false;
    }

    override public string[] GetFileList()
    {
        var res = new System.Collections.Generic.List<string>();
        try
        {
            var dir = new DirectoryInfo(path);
            // The search is recursive and only bare names are returned, so files in subfolders
            // appear without their folder.
            var files = dir.GetFiles("*.*", SearchOption.AllDirectories);
            foreach (var f in files)
            {
                res.Add(f.Name);
            }
        }
        catch (Exception ex)
        {
            OnError(ex);
        }
        return res.ToArray();
    }

    public override Guid Copy(Guid id)
    {
        OnFileCopying();

        // If the source is missing, the ID stays Guid.Empty and FileCopied is still raised with
        // it.
        var newId = Guid.Empty;
        //Get needed files
        var srcFileName = path + "\\" + id.ToString();
        try
        {
            FileInfo srcFileNameInfo = new FileInfo(srcFileName);
            if (srcFileNameInfo.Exists)
            {
                newId = Guid.NewGuid();
                var destFileName = path + "\\" + newId.ToString();
                while (File.Exists(destFileName))
                {
                    newId = Guid.NewGuid();
                    destFileName = path + "\\" + newId.ToString();
                }
                // CopyTo without overwrite; the loop above has already chosen an unused name.
                srcFileNameInfo.CopyTo(destFileName);
            }

            OnFileCopied(newId);
        }
        catch (Exception ex)
        {
            OnError(ex);
            newId = Guid.Empty;
            OnFileCopied(newId);
        }
        return newId;
    }

    public override FileServerType FileServerType
    {
        get
        {
            return FileServerType.Directory;
        }
    }
}
