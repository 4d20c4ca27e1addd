/*
 * A lazily created singleton that builds the IFileManager for the current connection the first
 * time FileManager is read and reuses it until Reset. The kind of manager follows the connection's
 * FileServerType. It is wrapped in CachedFileManager when caching is enabled, the cache path is
 * set and that folder already exists. Reset unbinds the events and drops the instance, so the next
 * read builds a new one from the current settings.
 */
using System;
using System.IO;

using TALDAREN.Controllers.Configuration;
using TALDAREN.DB;
using TALDAREN.Model;

using BELVOVEX.Tools.Security;

using Encryption = BELVOVEX.Tools.Security.Encryption;

namespace TALDAREN.Controllers.Files;

public class FileManagerFactory
{
    #region Constructors(1)

    private FileManagerFactory()
    {

    }

    #endregion Constructors

    #region Properties (2) 

    /// <summary>
    /// Lazy with its default mode creates the single instance once, even under concurrent first
    /// access.
    /// </summary>
    public static FileManagerFactory Instance { get { return instanceHolder.Value; } }

    public IFileManager FileManager
    {

        get
        {
            if (fileManager == null)
            {
                var connection = Definitions.Config.GetCurrentConnection();
                // Nothing is stored when no connection exists, so the next read tries again.
                if (connection == null) return null;
                var useFileCache = ProgramSettingsHelper.Settings.UseFileCache &&
                                   !string.IsNullOrWhiteSpace(ProgramSettingsHelper.Settings.FileCachePath) &&
                                   Directory.Exists(ProgramSettingsHelper.Settings.FileCachePath);

                // A server type not handled here leaves fileManager null; wrapping is skipped,
                // null is returned, and the next read tries again.
                switch (connection.FileServerType)
                {
                    case FileServerType.FTP:
                        // An empty FTP password falls back to the general connection password; if
                        // both are empty nothing is built.
                        var encrypted = connection.FTPPassword;
                        if (string.IsNullOrEmpty(encrypted))
                            encrypted = connection.Password;

                        if (string.IsNullOrEmpty(encrypted))
                            return null;

                        var enc = new Encryption(EncryptionType.Default);
                        // The stored password is decrypted before it is passed to FTPManager.
                        var password = enc.DecryptText(encrypted, "<encryption-key>", "<encryption-iv>");
                        fileManager = new FTPManager(connection.FTPServer, connection.FTPPort, connection.FTPUser, password);
                        break;
                    case FileServerType.WebService:
                        fileManager = new WebServiceManager(connection.WebServiceUri, connection.WebServicePort);
                        break;
                    case FileServerType.Directory:
                        fileManager = new DirectoryManager(connection.DirectoryPath);
                        break;
                }

                if (useFileCache)
                {
                    // Only a successfully built manager is wrapped in the cache.
                    if (fileManager != null)
                        fileManager = new CachedFileManager(fileManager);
                }
            }

            return fileManager;
        }
    }

    #endregion Properties

    #region Methods(1)

    public void Reset()
    {
        // Events are unbound before the reference is dropped, so handlers attached to the old
        // manager stop receiving calls from it.
        fileManager?.UnbindEvents();

        fileManager = null;
    }


    #endregion Methods

    #region Fields(2)

    private static readonly Lazy<FileManagerFactory> instanceHolder = new Lazy<FileManagerFactory>(() => new FileManagerFactory());
    private IFileManager fileManager;
    #endregion Fields
}
