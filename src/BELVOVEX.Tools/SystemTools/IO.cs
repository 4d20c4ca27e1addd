/*
 * Filesystem helpers: binary size units and a readable size string, a file-name sanitiser, and
 * delete and move wrappers that turn every exception into false. It also has a stream-to-file copy
 * that does throw, and extension methods that set or clear FileAttributes flags on one item or a
 * whole directory tree. SafeDelete relies on RemoveAttributes to clear ReadOnly before deleting.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace BELVOVEX.Tools.SystemTools
{
    public static class IO
    {
        #region Constants

        /// <summary>
        /// Binary units, each 1024 times the previous one; long keeps Terabyte, 2^40, in range.
        /// </summary>
        public const long Kilobyte = 1024;
        public const long Megabyte = Kilobyte * 1024;
        public const long Gigabyte = Megabyte * 1024;
        public const long Terabyte = Gigabyte * 1024;

        #endregion

        #region File

        /// <summary>
        /// Replaces every character listed by Path.GetInvalidFileNameChars with an underscore.
        /// Directory separators are among them, so a path collapses into one name: on Windows,
        /// dir\a?.txt becomes dir_a_.txt.
        /// </summary>
        public static string GetValidFileName(this string fileName)
        {
            foreach (var c in Path.GetInvalidFileNameChars())
            {
                fileName = fileName.Replace(c, '_');
            }

            return fileName;
        }

        /// <summary>
        /// Uses the largest unit that the absolute size strictly exceeds, so exactly 1024 stays in
        /// bytes. The sign is kept, and N2 formats with the current culture: under en-US, 1536
        /// gives 1.50 KB and -2048 gives -2.00 KB.
        /// </summary>
        public static string FileSize(this long fileSize)
        {
            var absFileSize = Math.Abs(fileSize);

            if (absFileSize > Terabyte)
            {
                return ((double)fileSize / (double)Terabyte).ToString("N2") + " TB";
            }

            if (absFileSize > Gigabyte)
            {
                return ((double)fileSize / (double)Gigabyte).ToString("N2") + " GB";
            }

            if (absFileSize > Megabyte)
            {
                return ((double)fileSize / (double)Megabyte).ToString("N2") + " MB";
            }

            if (absFileSize > Kilobyte)
            {
                return ((double)fileSize / (double)Kilobyte).ToString("N2") + " KB";
            }

            return fileSize.ToString("N2") + " B";
        }

        /// <summary>
        /// Safety delete file.
        /// </summary>
        public static bool SafeDelete(string path)
        {
            // Blank paths, invalid paths and any failure during the attribute change or the delete
            // all return false instead of throwing.
            if (string.IsNullOrWhiteSpace(path))
            {
                return false;
            }

            try
            {
                var fi = new FileInfo(path);
                if (fi == null)
                {
                    return false;
                }

                try
                {
                    // ReadOnly is cleared first so that read-only files can be deleted; for a
                    // missing file, setting the attributes throws, so the result is false.
                    fi.RemoveAttributes(FileAttributes.ReadOnly);
                    fi.Delete();

                    return true;
                }
                catch (Exception)
                {
                    // ignore
                }

                return false;
            }
            catch (Exception)
            {
                // ignore
            }

            return false;
        }

        public static bool SafeMove(string sourcePath, string destinationPath)
        {
            if (string.IsNullOrWhiteSpace(sourcePath))
            {
                return false;
            }

            if (string.IsNullOrWhiteSpace(destinationPath))
            {
                return false;
            }

            try
            {
                // The destination must contain a directory part: a bare name such as a.txt gives
                // an empty directory and returns false.
                var directory = Path.GetDirectoryName(destinationPath);
                if (string.IsNullOrWhiteSpace(directory))
                {
                    return false;
                }

                if (!Directory.Exists(directory))
                {
                    // Missing parent folders are created, and they stay even when the move below
                    // fails, for example because the destination already exists.
                    Directory.CreateDirectory(directory);
                }

                File.Move(sourcePath, destinationPath);

                return true;
            }
            catch (Exception)
            {
                // ignore
            }

            return false;
        }

        public static void StreamToFile(Stream inputStream, string outputFile)
        {
            if (inputStream == null)
            {
                throw new ArgumentNullException("inputStream");
            }

            if (string.IsNullOrEmpty(outputFile))
            {
                throw new ArgumentException("Argument null or empty.", "outputFile");
            }

            // An existing output file is deleted first so that FileMode.CreateNew can create it;
            // unlike the Safe methods, errors here throw.
            if (File.Exists(outputFile))
            {
                File.Delete(outputFile);
            }

            using (var outputStream = new FileStream(outputFile, FileMode.CreateNew, FileAccess.Write))
            {
                var bytesRead = 0;
                var data = new byte[4096];
                // Copies from the stream's current position in 4096-byte chunks until Read returns
                // 0; the input stream is left open.
                while ((bytesRead = inputStream.Read(data, 0, 4096)) != 0)
                {
                    outputStream.Write(data, 0, bytesRead);
                }
            }
        }

        #endregion

        /// <summary>
        /// Add internal file attribute
        /// </summary>
        /// <param name="attributes">Attributes</param>
        public static void AddAttributes(this FileInfo fileInfo, FileAttributes attributes)
        {
            // The cast selects the FileSystemInfo overload; without it, the call would bind back
            // to this method and recurse forever.
            AddAttributes((FileSystemInfo)fileInfo, attributes);
        }

        /// <summary>
        /// Remove internal file attribute
        /// </summary>
        /// <param name="attributes">Attributes</param>
        public static void RemoveAttributes(this FileInfo fileInfo, FileAttributes attributes)
        {
            RemoveAttributes((FileSystemInfo)fileInfo, attributes);
        }

        /// <summary>
        /// Add internal file attribute
        /// </summary>
        /// <param name="attributes">Attributes</param>
        public static void AddAttributes(this FileSystemInfo fileSystemInfo, FileAttributes attributes)
        {
            // Changes only this item, not the contents of a directory.
            AddAttributes(fileSystemInfo, attributes, false);
        }

        /// <summary>
        /// Add internal file attribute
        /// </summary>
        /// <param name="attributes">Attributes</param>
        /// <param name="recursive">true to include sub files and directories; otherwise, false.</param>
        public static void AddAttributes(this FileSystemInfo fileSystemInfo, FileAttributes attributes, bool recursive)
        {
            // Refresh reloads the attributes from disk, so the Directory test and the flag change
            // work on current values.
            fileSystemInfo.Refresh();

            // A file, or recursive set to false, takes the else branch and changes only the item
            // itself.
            if (recursive && ((fileSystemInfo.Attributes & FileAttributes.Directory) == FileAttributes.Directory))
            {
                // Both are FIFO queues, giving a breadth-first walk. Each directory, starting with
                // the root, is changed as it is dequeued, while files are collected and changed
                // only after all directories.
                var directoryQueue = new Queue<string>();
                var fileQueue = new Queue<string>();

                directoryQueue.Enqueue(fileSystemInfo.FullName);

                while (directoryQueue.Count > 0)
                {
                    var path = directoryQueue.Dequeue();

                    foreach (var directory in Directory.GetDirectories(path))
                    {
                        directoryQueue.Enqueue(directory);
                    }
                    foreach (var file in Directory.GetFiles(path))
                    {
                        fileQueue.Enqueue(file);
                    }
                    var dirInfo = new DirectoryInfo(path);
                    // OR adds the given flags and keeps all others already set.
                    dirInfo.Attributes |= attributes;
                }

                while (fileQueue.Count > 0)
                {
                    var fileInfo = new FileInfo(fileQueue.Dequeue());
                    fileInfo.Attributes |= attributes;
                }
            }
            else
            {
                fileSystemInfo.Attributes |= attributes;
            }
        }

        /// <summary>
        /// Remove internal file attribute
        /// </summary>
        /// <param name="attributes">Attributes</param>
        public static void RemoveAttributes(this FileSystemInfo fileSystemInfo, FileAttributes attributes)
        {
            RemoveAttributes(fileSystemInfo, attributes, false);
        }

        /// <summary>
        /// Remove internal file attribute
        /// </summary>
        /// <param name="attributes">Attributes</param>
        /// <param name="recursive">true to include sub files and directories; otherwise, false.</param>
        public static void RemoveAttributes(this FileSystemInfo fileSystemInfo, FileAttributes attributes, bool recursive)
        {
            fileSystemInfo.Refresh();

            // Same walk as in AddAttributes, clearing flags instead of setting them.
            if (recursive && ((fileSystemInfo.Attributes & FileAttributes.Directory) == FileAttributes.Directory))
            {
                var directoryQueue = new Queue<string>();
                var fileQueue = new Queue<string>();

                directoryQueue.Enqueue(fileSystemInfo.FullName);
                while (directoryQueue.Count > 0)
                {
                    var path = directoryQueue.Dequeue();

                    foreach (var directory in Directory.GetDirectories(path))
                    {
                        directoryQueue.Enqueue(directory);
                    }
                    foreach (var file in Directory.GetFiles(path))
                    {
                        fileQueue.Enqueue(file);
                    }

                    var dirInfo = new DirectoryInfo(path);

                    // AND with the complement clears only the given flags: removing ReadOnly from
                    // ReadOnly | Archive leaves Archive.
                    dirInfo.Attributes &= ~attributes;
                }

                while (fileQueue.Count > 0)
                {
                    var fileInfo = new FileInfo(fileQueue.Dequeue());
                    fileInfo.Attributes &= ~attributes;
                }
            }
            else
            {
                var ret = fileSystemInfo.Attributes;
                ret &= ~attributes;
                fileSystemInfo.Attributes = ret;
            }
        }
    }
}
