/*
 * Buffers lines in memory and writes them to a file only when Flush runs, appending them and then
 * emptying the buffer. The constructor makes sure the file's folder exists and, if asked, deletes
 * an existing file. Clear empties the file itself, not the buffer, so pending lines still reach
 * the file on the next Flush. Adding, Flush and Clear share a lock, and file errors are swallowed
 * throughout.
 */
using System;
using System.Collections.Generic;

namespace BELVOVEX.Log.Loggers
{
    public class SimpleFileLogger : LoggerBase
    {
        public override string ID { get { return "SimpleFileLogger"; } }

        private readonly object locker = new object();

        public string FileName { get; }





        List<string> _messages = new List<string>();
        public SimpleFileLogger(string fileName, bool overwriteOldFile) : base()
        {
            FileName = fileName;

            // GetDirectoryName takes the folder part of the full path, for example C:\logs from
            // C:\logs\app.log, or the current folder for app.log. A failure to create that folder
            // is caught.
            var di = new System.IO.DirectoryInfo(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(FileName)));
            if (!di.Exists)
            {
                try
                {
                    di.Create();
                }
                catch (Exception)
                {
                    fileName = null;
                }
            }

            if (overwriteOldFile && !string.IsNullOrWhiteSpace(FileName)) {
                if (System.IO.File.Exists(FileName))
                {
                    try
                    {
                        System.IO.File.Delete(fileName);
                    }
                    catch (Exception)
                    {
                        //ignore
                    }
                }
            }
        }

        protected override void ProtectedAdd(string message)
        {
            lock (locker)
            {
                _messages.Add(message);
            }

        }

        public override void Clear()
        {
            // A blank FileName turns both Clear and Flush into no-ops.
            if (string.IsNullOrWhiteSpace(FileName))
            {
                return;
            }

            lock (locker)
            {
                try
                {
                    var fi = new System.IO.FileInfo(FileName);
                    if (fi.Exists)
                    {
                        fi.Delete();
                    }
                    // Create returns an open stream, which is disposed at once so the new empty
                    // file is not held open.
                    fi.Create().Dispose();

                }
                catch (Exception)
                {
                    //if the file can't be create, there is nothing we can do.
                }
            }
        }

        public override void Flush()
        {
            if (string.IsNullOrWhiteSpace(FileName))
            {
                return;
            }

            lock (locker)
            {
                try
                {
                    using (var sw = System.IO.File.AppendText(FileName))
                    {
                        foreach (var m in _messages)
                        {
                            sw.WriteLine(m);
                        }
                    }
                    // The buffer is emptied only after every line has been written. If writing
                    // throws, the lines stay buffered for the next Flush.
                    _messages.Clear();
                }
                catch (Exception )
                {
                    //if the file can't be create, there is nothing we can do. ignore
                }
            }
        }
    }
}
