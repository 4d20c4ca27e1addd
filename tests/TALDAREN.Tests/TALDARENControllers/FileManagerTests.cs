/*
 * Runs each kind of IFileManager that FileManagerFactory builds from the current connection
 * against its host: a folder, the FTP server and file service from the LocalHosts fixture, and the
 * cache over a folder. Use adds a connection under a fresh "files-" name, makes it current, sets
 * the cache settings and resets the factory before reading its manager, so the manager reflects
 * that connection. Dispose undoes the same shared static state: it removes those connections,
 * restores the connection current at construction and turns the cache off. Each test first runs
 * the shared round trip in UploadDownloadCopyDelete, then cases particular to its host.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using BELVOVEX.Tools.Security;
using TALDAREN.Controllers.Configuration;
using TALDAREN.Controllers.Files;
using TALDAREN.DB;
using TALDAREN.Model;
using Xunit;

namespace TALDAREN.Tests.TALDARENControllers
{
    /// <summary>
    /// Each file manager, as FileManagerFactory makes it from the current connection, against its host:
    /// a folder, the local FTP server, the file service replacement, and the cache over a folder.
    /// </summary>
    [Collection("Hosts")]
    public class FileManagerTests : IDisposable
    {
        /// <summary>
        /// Fixture giving the ports of the FTP server and the file service that the FTP and web
        /// service tests connect to.
        /// </summary>
        private readonly LocalHosts hosts;
        /// <summary>
        /// Read when the test instance is made, before any Use call, so Dispose can make it current
        /// again; if there was none, Dispose leaves the current connection as Use set it.
        /// </summary>
        private readonly DatabaseConnection previous = Definitions.Config.GetCurrentConnection();
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own temporary folder
        /// with a GUID name; Dispose deletes it with everything in it.
        /// </summary>
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "taldaren-files-" + Guid.NewGuid().ToString("N"))).FullName;

        public FileManagerTests(LocalHosts hosts)
        {
            this.hosts = hosts;
        }

        public void Dispose()
        {
            // Matches by the prefix that Use gives every name, so all connections added by the
            // test are removed, and only those.
            Definitions.Config.Connections.RemoveAll(x => x.Name.StartsWith("files-"));
            if (previous != null)
                Definitions.Config.SetCurrentConnection(previous.Name);
            // Without this the factory would keep the manager built for this test's connection for
            // the next test.
            FileManagerFactory.Instance.Reset();
            ProgramSettingsHelper.Settings.UseFileCache = false;
            // Finalizers must run before the folder is deleted, so the cache's index is written
            // while its folder still exists rather than after.
            GC.Collect();
            GC.WaitForPendingFinalizers(); // the cache writes its index when finalized
            Directory.Delete(folder, true);
        }

        private static IFileManager Use(DatabaseConnection connection, string cachePath = null)
        {
            // A fresh name on each call keeps connections from clashing and lets Dispose find them
            // by prefix.
            connection.Name = "files-" + Guid.NewGuid();
            Definitions.Config.Connections.Add(connection);
            Definitions.Config.SetCurrentConnection(connection.Name);
            // A null cachePath turns the cache off; any other value turns it on at that path.
            ProgramSettingsHelper.Settings.UseFileCache = cachePath != null;
            ProgramSettingsHelper.Settings.FileCachePath = cachePath;
            // Reset comes after the settings, so the manager read next is built from this
            // connection and these cache settings.
            FileManagerFactory.Instance.Reset();
            return FileManagerFactory.Instance.FileManager;
        }

        /// <summary>Upload, download (bytes and to a file, reported once downloaded), copy, list and delete (each request
        /// answered after two deletes) through the manager.</summary>
        private void UploadDownloadCopyDelete(IFileManager manager)
        {
            var errors = new List<string>();
            // Every Error raised during the round trip is collected; the last assertion requires
            // that there were none.
            manager.Error += (s, e) => errors.Add(e.Message);
            // A new GUID in the content makes each run's bytes differ, so a download cannot match
            // a file left from an earlier run.
            var bytes = Encoding.UTF8.GetBytes("TALDAREN file " + Guid.NewGuid());
            var source = Path.Combine(folder, "source.txt");
            File.WriteAllBytes(source, bytes);

            var id = manager.Upload(source);
            Assert.NotEqual(Guid.Empty, id);
            Assert.Equal(bytes, manager.Download(id));

            var copy = manager.Copy(id);
            Assert.NotEqual(Guid.Empty, copy);
            Assert.NotEqual(id, copy);
            var target = Path.Combine(folder, "copy.txt");
            var downloaded = 0;
            // Attached only now, so the single count expected belongs to the download to a file
            // below and not to the earlier byte download.
            manager.FileDownloaded += (s, e) => downloaded++;
            Assert.True(manager.Download(copy, target));
            Assert.Equal(1, downloaded);
            Assert.Equal(bytes, File.ReadAllBytes(target));
            // The list may hold other files; only both GUIDs are required to be in it.
            Assert.Subset(new HashSet<string>(manager.GetFileList()), new HashSet<string> { id.ToString(), copy.ToString() });

            Assert.True(manager.Delete(id));
            Assert.DoesNotContain(id.ToString(), manager.GetFileList());
            // The copy still downloads after the original is deleted, so it is a file of its own.
            Assert.Equal(bytes, manager.Download(copy));
            Assert.True(manager.Delete(copy));
            Assert.DoesNotContain(copy.ToString(), manager.GetFileList());
            Assert.Empty(errors);
        }

        [Fact]
        public void DirectoryManager_UploadDownloadCopyDelete()
        {
            var directory = Directory.CreateDirectory(Path.Combine(folder, "server")).FullName;
            var manager = Use(new DatabaseConnection { FileServerType = FileServerType.Directory, DirectoryPath = directory });
            Assert.Equal(FileServerType.Directory, manager.FileServerType);
            UploadDownloadCopyDelete(manager);

            // A copy that fails (the file held open without sharing) gives and reports no copy.
            var id = manager.Upload(Encoding.UTF8.GetBytes("held"));
            var copies = new List<Guid>();
            manager.FileCopied += (s, e) => copies.Add(e.Item);
            // Holding the stored file open with FileShare.None makes the copy fail; the FileCopied
            // handler then receives Guid.Empty exactly once.
            using (new FileStream(Path.Combine(directory, id.ToString()), FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                Assert.Equal(Guid.Empty, manager.Copy(id));
            Assert.Equal(new[] { Guid.Empty }, copies);
        }

        [Fact]
        public void FTPManager_UploadDownloadCopyDelete()
        {
            // The connection is given the FTP password in encrypted form, not as plain text.
            var manager = Use(new DatabaseConnection
            {
                FileServerType = FileServerType.FTP,
                FTPServer = "127.0.0.1",
                FTPPort = hosts.FtpPort,
                FTPUser = LocalHosts.FtpUser,
                FTPPassword = new Encryption(EncryptionType.Default).EncryptText(LocalHosts.FtpPassword, "<encryption-key>", "<encryption-iv>")
            });
            Assert.Equal(FileServerType.FTP, manager.FileServerType);
            Assert.True(manager.CheckConnection());
            UploadDownloadCopyDelete(manager);

            // Each copy is reported once, and a later upload is no copy; a missing file is not copied.
            var copies = new List<Guid>();
            manager.FileCopied += (s, e) => copies.Add(e.Item);
            var id = manager.Upload(Encoding.UTF8.GetBytes("copied twice"));
            var first = manager.Copy(id);
            var second = manager.Copy(id);
            manager.Upload(Encoding.UTF8.GetBytes("not a copy"));
            // Only the two Copy calls are reported, in call order; the upload between them adds
            // nothing.
            Assert.Equal(new[] { first, second }, copies);
            // Copying a GUID that was never uploaded returns Guid.Empty.
            Assert.Equal(Guid.Empty, manager.Copy(Guid.NewGuid()));

            // A file renamed on the server.
            var renamed = Guid.NewGuid().ToString();
            // Rename is looked up by name on the manager's runtime type and called by reflection;
            // the id's file is renamed to a new GUID string.
            Assert.True((bool)manager.GetType().GetMethod("Rename").Invoke(manager, new object[] { id.ToString(), renamed }));
            Assert.Contains(renamed, manager.GetFileList());
        }

        [Fact]
        public void WebServiceManager_UploadDownloadCopyDelete()
        {
            var manager = Use(new DatabaseConnection { FileServerType = FileServerType.WebService, WebServiceUri = "127.0.0.1", WebServicePort = hosts.FileServicePort });
            Assert.Equal(FileServerType.WebService, manager.FileServerType);
            Assert.True(manager.CheckConnection());
            UploadDownloadCopyDelete(manager);
        }

        [Fact]
        public void CachedFileManager_ServesKnownChecksumFromCache()
        {
            var directory = Directory.CreateDirectory(Path.Combine(folder, "server")).FullName;
            var cache = Directory.CreateDirectory(Path.Combine(folder, "cache")).FullName;
            // Passing a cache path makes the factory give a cached manager over the directory
            // host, as IsCached confirms.
            var manager = Use(new DatabaseConnection { FileServerType = FileServerType.Directory, DirectoryPath = directory }, cache);
            Assert.True(manager.IsCached);
            UploadDownloadCopyDelete(manager);

            var bytes = Encoding.UTF8.GetBytes("cached");
            var id = manager.Upload(bytes);
            Assert.True(File.Exists(Path.Combine(cache, id.ToString())));
            // With the server file gone, the download below can only succeed from the cache, given
            // the checksum of the cached bytes.
            File.Delete(Path.Combine(directory, id.ToString()));
            Assert.Equal(bytes, manager.Download(id, CRC.GetChecksum(bytes)));
            // A file the server does not have is not downloaded, as without the cache.
            Assert.Null(manager.Download(Guid.NewGuid()));

            // An upload the server does not take fails from a stream as from bytes.
            Directory.Delete(directory, true);
            // Once the server directory is deleted, Assert.Throws requires exactly Exception, not
            // a subtype, from both upload forms.
            Assert.Throws<Exception>(() => manager.Upload(bytes));
            Assert.Throws<Exception>(() => manager.Upload(new MemoryStream(bytes)));
        }
    }
}
