using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using BELVOVEX.Log;
using BELVOVEX.Log.Decorators;
using BELVOVEX.Log.Loggers;
using BELVOVEX.Log.Providers;
using TestContext = Microsoft.VisualStudio.TestTools.UnitTesting.TestContext;
using Xunit;

namespace TALDAREN.Tests.BELVOVEXLog
{
    public class LogTests : IDisposable
    {
        private readonly string fileName = Path.Combine(Path.GetTempPath(), "taldaren-log-" + Guid.NewGuid() + ".log");

        public void Dispose()
        {
            LogBook.Instance.UnregisterLogger("SimpleFileLogger");
            LogBook.Instance.UnregisterLogger("UnitTestLogger");
            File.Delete(fileName);
        }

        [Fact]
        public void LogBook_passes_lines_up_to_the_threshold_and_Flush_writes_them_with_a_time_stamp()
        {
            var logger = new TimeStampDecorator(new SimpleFileLogger(fileName, true));
            LogBook.Instance.RegisterLogger(logger, LogDetail.Information);

            LogBook.Instance.Add("saved");
            LogBook.Instance.Add("failed", LogDetail.Error);
            LogBook.Instance.Add("sql", LogDetail.Any);
            Assert.False(File.Exists(fileName));
            logger.Flush();

            var lines = File.ReadAllLines(fileName);
            Assert.Equal(2, lines.Length);
            Assert.Matches(@"^\[\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3}\] saved$", lines[0]);
            Assert.EndsWith("] failed", lines[1]);

            LogBook.Instance.LogDetail = LogDetail.None;
            LogBook.Instance.Add("failed again", LogDetail.Error);
            logger.Flush();
            Assert.Equal(2, File.ReadAllLines(fileName).Length);

            // Disposing writes what is pending and keeps what was written.
            logger.Add("closed");
            logger.Dispose();
            lines = File.ReadAllLines(fileName);
            Assert.Equal(3, lines.Length);
            Assert.EndsWith("] closed", lines[2]);
        }

        [Fact]
        public void A_file_name_without_a_folder_is_taken_in_the_current_folder()
        {
            string name = Path.GetFileName(fileName);
            try
            {
                var logger = new SimpleFileLogger(name, true);
                logger.Add("saved");
                logger.Flush();
                Assert.Equal(new[] { "saved" }, File.ReadAllLines(name));
            }
            finally
            {
                File.Delete(name);
            }
        }

        [Fact]
        public void Lines_logged_while_another_thread_flushes_are_written_once()
        {
            var logger = new SimpleFileLogger(fileName, true);
            var adding = System.Threading.Tasks.Task.Run(() =>
            {
                for (int i = 0; i < 200000; i++)
                    logger.Add(i.ToString());
            });
            while (!adding.IsCompleted)
                logger.Flush();
            logger.Flush();

            var lines = File.ReadAllLines(fileName);
            Assert.Equal(200000, lines.Length);
            Assert.Equal(200000, new HashSet<string>(lines).Count);
        }

        [Fact]
        public void An_exception_is_logged_with_its_message_and_data_lines()
        {
            var logger = new SimpleFileLogger(fileName, true);
            LogBook.Instance.RegisterLogger(logger, LogDetail.Error);
            var ex = new InvalidOperationException("broken");
            ex.Data["Source"] = "ignored";
            ex.Data["Table"] = "Projects";

            LogBook.Instance.Add(new ExceptionLogProvider(ex));
            logger.Flush();

            var lines = File.ReadAllLines(fileName);
            Assert.Equal(new[] { "broken", "   ExceptionType: System.InvalidOperationException", "   Source: ", "   StackTrace: ", "   Table: Projects" }, lines);
        }

        [Fact]
        public void UnitTestLogger_writes_each_line_to_the_TestContext()
        {
            var context = new RecordingTestContext();
            LogBook.Instance.RegisterLogger(new UnitTestLogger(context), LogDetail.Any);

            LogBook.Instance.Add("{braces} stay", LogDetail.Information);

            Assert.Equal(new[] { "{braces} stay" }, context.Lines);
        }

        private class RecordingTestContext : TestContext
        {
            public readonly List<string> Lines = new List<string>();
            public override IDictionary Properties => new Hashtable();
            public override void WriteLine(string message) => Lines.Add(message);
            public override void WriteLine(string format, params object[] args) => Lines.Add(string.Format(format, args));
            public override void Write(string message) => Lines.Add(message);
            public override void Write(string format, params object[] args) => Lines.Add(string.Format(format, args));
            public override void AddResultFile(string fileName) { }
            public override void BeginTimer(string timerName) { }
            public override void EndTimer(string timerName) { }
            public override System.Data.DataRow DataRow => null;
            public override System.Data.Common.DbConnection DataConnection => null;
        }
    }
}
