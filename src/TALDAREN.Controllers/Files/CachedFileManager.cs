/*
 * Wraps another IFileManager and keeps a local copy of each file it uploads or downloads in the
 * configured cache folder, with the file ID as the file name. A dictionary from ID to checksum
 * records what each cached copy holds. It is read from CacheInfo.json at construction and written
 * back by the finalizer. Download serves the local copy only when the caller passes a CRC equal to
 * the recorded one and the file exists. Otherwise it fetches from the wrapped manager and
 * refreshes the cache. Events from the wrapped manager are re-raised as this manager's own events,
 * so subscribers deal with a single object.
 */
using System;
using System.Collections.Generic;
using System.IO;

using TALDAREN.DB;
using TALDAREN.Model;

using BELVOVEX.Tools.General;
using Newtonsoft.Json;

namespace TALDAREN.Controllers.Files;

internal class CachedFileManager : FileManagerBase
{

    #region Constructors

    /// <summary>
    /// Handlers are attached before Initialize, so events raised during construction are already
    /// forwarded.
    /// </summary>
    public CachedFileManager(IFileManager uncachedManager)
    {
        this.uncachedManager = uncachedManager;
        this.uncachedManager.Error += (s, e) => { OnError(e.ErrorException); };
        this.uncachedManager.FileCopied += (s, e) => { OnFileCopied(e.Item); };
        this.uncachedManager.FileCopying += (s, e) => { OnFileCopying(); };
        this.uncachedManager.FileDownloaded += (s, e) => { OnFileDownloaded(e.Item); };
        this.uncachedManager.FileDownloading += (s, e) => { OnFileDownloading(); };
        // The Cancel value returned by this manager's subscribers is written back into the wrapped
        // manager's args, so cancelling here stops the wrapped transfer.
        this.uncachedManager.FileProgress += (s, e) => { e.Cancel = OnProgress(Convert.ToInt32(e.Progress)); };
        this.uncachedManager.FileUploaded += (s, e) => { OnFileUploaded(e.Item); };
        this.uncachedManager.FileUploading += (s, e) => { OnFileUploading(); };

        Initialize();
    }

    /// <summary>
    /// The checksum dictionary reaches disk only here, so it is saved when the object is finalized.
    /// </summary>
    ~CachedFileManager()
    {
        WriteCacheInfo();

        uncachedManager = null;
        cacheInfo = null;
    }

    #endregion Constructors

    public override bool CheckConnection()
    {
        return uncachedManager.CheckConnection();
    }

    #region Instance Methods

    public override Guid Copy(Guid id)
    {
        // Dropping the source entry makes its next download go to the wrapped manager; the cached
        // file itself stays on disk.
        if (cacheInfo.ContainsKey(id))
            cacheInfo.Remove(id);

        return uncachedManager.Copy(id);
    }

    public override bool Delete(Guid id)
    {
        // The local copy and its entry are removed only when the wrapped manager reports a
        // successful delete.
        if (uncachedManager.Delete(id))
        {
            var cachedFileName = Path.Combine(path, id.ToString());
            if (File.Exists(cachedFileName))
                File.Delete(cachedFileName);
            if (cacheInfo.ContainsKey(id))
                cacheInfo.Remove(id);
            return true;
        }
        return false;
    }

    public override byte[] Download(Guid id, uint? crc = null)
    {
        var cachedFileName = Path.Combine(path, id.ToString());

        // All four conditions must hold; when crc is null the cache is never read and the file is
        // always fetched.
        if (crc != null && cacheInfo.ContainsKey(id) && cacheInfo[id] == crc.Value && File.Exists(cachedFileName))
        {
            return File.ReadAllBytes(cachedFileName);
        }

        var buffer = uncachedManager.Download(id);
        if (buffer == null)
            return null;

        // The fetched data replaces any cached copy, and its checksum is recorded so a later call
        // passing that CRC is served locally.
        File.WriteAllBytes(cachedFileName, buffer);
        // The uint checksum is stored in a double-valued dictionary; the comparison above compares
        // the caller's uint with that double.
        cacheInfo[id] = CRC.GetChecksum(buffer);

        return buffer;
    }

    public override bool Download(Guid id, string fileName, uint? crc = null)
    {
        var cachedFileName = Path.Combine(path, id.ToString());
        if (crc != null && cacheInfo.ContainsKey(id) && cacheInfo[id] == crc.Value && File.Exists(cachedFileName))
        {
            try
            {
                // File.Copy without the overwrite flag throws when fileName already exists, which
                // the catch turns into false.
                File.Copy(cachedFileName, fileName);
                return true;
            }
            catch
            {
                return false;
            }
        }
        else
        {
            try
            {
                // A failed fetch, including a null buffer rejected by WriteAllBytes, ends in the
                // catch and returns false.
                var buffer = uncachedManager.Download(id);
                File.WriteAllBytes(cachedFileName, buffer);
                cacheInfo[id] = CRC.GetChecksum(buffer);
                File.Copy(cachedFileName, fileName);
                return true;
            }
            catch
            {
                return false;
            }
        }

    }

    public override string[] GetFileList()
    {
        return uncachedManager.GetFileList();
    }

    public override Guid Upload(string fileName)
    {
        // The whole file is read into memory and sent through the byte-array overload, so it is
        // cached the same way.
        var buffer = File.ReadAllBytes(fileName);
        return Upload(buffer);
    }

    public override Guid Upload(byte[] buffer)
    {
        var result = uncachedManager.Upload(buffer);
        // An empty ID from the wrapped manager is turned into an exception instead of being
        // returned.
        if (result == Guid.Empty)
        {
            throw new Exception("Cannot upload file.");
        }

        var cachedFileName = Path.Combine(path, result.ToString());
        if (File.Exists(cachedFileName))
            File.Delete(cachedFileName);
        File.WriteAllBytes(cachedFileName, buffer);
        cacheInfo[result] = CRC.GetChecksum(buffer);
        return result;
    }

    public override Guid Upload(Stream input)
    {
        var result = uncachedManager.Upload(input);
        if (result == Guid.Empty)
        {
            throw new Exception("Cannot upload file.");
        }

        // The wrapped upload has already read the stream, so it is rewound before being copied
        // into the cache; this requires a seekable stream.
        input.Position = 0;
        using (var ms = new MemoryStream())
        {
            input.CopyTo(ms);
            var buffer = ms.ToArray();

            var cachedFileName = Path.Combine(path, result.ToString());
            if (File.Exists(cachedFileName))
                File.Delete(cachedFileName);
            File.WriteAllBytes(cachedFileName, buffer);
            cacheInfo[result] = CRC.GetChecksum(buffer);
        }

        return result;
    }

    #endregion Instance Methods

    #region Properties

    public override FileServerType FileServerType
    {
        get
        {
            return uncachedManager.FileServerType;
        }
    }

    public override bool IsCached
    {
        get
        {
            return true;
        }
    }

    #endregion Properties

    #region Fields and delegates

    private IFileManager uncachedManager;
    private string path;
    private string cacheFileName;
    /// <summary>
    /// Maps a file ID to the CRC32 of its cached copy; the values are CRC32 results held as double.
    /// </summary>
    private Dictionary<Guid, double> cacheInfo;

    #endregion

    private void Initialize()
    {
        // Initialize must run before any other member, because every operation uses path and
        // cacheInfo.
        path = ProgramSettingsHelper.Settings.FileCachePath;
        CreatePathIfNotExists(path);

        cacheFileName = Path.Combine(path, "CacheInfo.json");

        if (File.Exists(cacheFileName))
        {
            var text = File.ReadAllText(cacheFileName);
            // The JSON object maps GUID strings to checksums.
            cacheInfo = JsonConvert.DeserializeObject<Dictionary<Guid, double>>(text);
        }
        else
        {
            cacheInfo = new Dictionary<Guid, double>();
        }
    }

    private void WriteCacheInfo()
    {
        var text = JsonConvert.SerializeObject(cacheInfo);
        File.WriteAllText(cacheFileName, text);
    }

    private static void CreatePathIfNotExists(string path)
    {
        if (!Directory.Exists(path))
        {
            // Access rules are set only when the folder is created here; an existing folder keeps
            // its rules.
            var info = Directory.CreateDirectory(path);

            //Set security properties to make this directory openly usable.
            var ds = info.GetAccessControl();
            // Grants the built-in Users group Modify rights on the new folder.
            var fsar = new System.Security.AccessControl.FileSystemAccessRule(
                new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.BuiltinUsersSid, null),
                System.Security.AccessControl.FileSystemRights.Modify,
                System.Security.AccessControl.AccessControlType.Allow);
            ds.ModifyAccessRule(
                System.Security.AccessControl.AccessControlModification.Add,
                fsar, out bool _);
            info.SetAccessControl(ds);
        }
    }
}
