/*
 * Starts the built TALDAREN.exe as a separate process, through mono when that runtime is present.
 * HOME and XDG_CONFIG_HOME point into the LocalHosts folder, so the settings file written there is
 * the one the program sees. The test writes a connection file for a fresh, uniquely named
 * database, and a saved profile of the same name with a wrong password. It then runs the program
 * three times: with the file, with no arguments, and with an unreadable file, checking the exit
 * codes and console output. Finally it opens the database the first run created, checks what was
 * seeded, and deletes that database.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using BELVOVEX.Tools.Infrastructure;
using BELVOVEX.Tools.Security;
using TALDAREN.Controllers.Configuration;
using TALDAREN.DB;
using TALDAREN.Model;
using Xunit;

namespace TALDAREN.Tests.Start
{
    /// <summary>
    /// IClassFixture gives all tests of the class one shared LocalHosts, with its license server
    /// and root folder.
    /// </summary>
    public class StartTests : IClassFixture<LocalHosts>
    {
        private readonly LocalHosts hosts;

        public StartTests(LocalHosts hosts)
        {
            this.hosts = hosts;
        }

        /// <summary>
        /// Runs the start program with HOME (and so the settings folder) in the hosts' folder, where a saved profile has
        /// the name of the given file's connection but a wrong password.
        /// </summary>
        private int Start(string arguments, out string output)
        {
            // The program is expected beside the test assembly.
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TALDAREN.exe");
            // The type Mono.Runtime exists only under Mono. There, mono is the program and the
            // quoted exe path is its first argument.
            var start = Type.GetType("Mono.Runtime") != null ? new ProcessStartInfo("mono", $"\"{exe}\" {arguments}") : new ProcessStartInfo(exe, arguments);
            // UseShellExecute must be false for output redirection and for EnvironmentVariables to
            // take effect.
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.EnvironmentVariables["HOME"] = hosts.Root;
            start.EnvironmentVariables["XDG_CONFIG_HOME"] = Path.Combine(hosts.Root, ".config");
            using (var process = Process.Start(start))
            {
                // Reading all output before WaitForExit keeps the child from blocking on a full
                // output pipe.
                output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                // The output is echoed to the test log for diagnosis.
                Console.Write(output);
                return process.ExitCode;
            }
        }

        [Fact]
        public void The_start_creates_and_seeds_the_database_and_ends_at_the_refused_licence()
        {
            // Twelve hex characters of a new GUID give each run its own database, which the test
            // deletes at the end.
            var connection = new DatabaseConnection
            {
                Name = "start-test",
                Server = "127.0.0.1",
                Port = 3306,
                User = "taldaren",
                Password = new Encryption(EncryptionType.Rijndael).EncryptText("taldaren", "<ENCRYPTION_KEY>", "<ENCRYPTION_IV>"),
                Database = "taldaren_test_start_" + Guid.NewGuid().ToString("N").Substring(0, 12),
                LicenseServer = "http://127.0.0.1:" + hosts.LicenseServerPort + "/",
            };
            var file = Path.Combine(hosts.Root, "start-connection.xml");
            Definitions.SaveDatabaseConnection(file, connection);
            // The saved profile shares the file connection's name and database but has a wrong
            // password, so the runs can tell which of the two was used.
            var saved = new Config();
            saved.Connections.Add(new DatabaseConnection
            {
                Name = connection.Name, Server = "127.0.0.1", Port = 3306, User = "taldaren", Database = connection.Database,
                Password = new Encryption(EncryptionType.Rijndael).EncryptText("wrong", "<ENCRYPTION_KEY>", "<ENCRYPTION_IV>"),
            });
            // The profile is serialized into .config/TALDAREN under the redirected config home,
            // under Globals.TALDARENSettingsFileName.
            using (var stream = File.Create(Path.Combine(Directory.CreateDirectory(Path.Combine(hosts.Root, ".config", "TALDAREN")).FullName, Globals.TALDARENSettingsFileName)))
                new XmlSerializer(typeof(Config)).Serialize(stream, saved);

            // The given file's connection, not the saved profile of its name.
            var exitCode = Start($"\"{file}\" -company ACME -code 1234 -user {TALDARENInitializer.AdminUserName} -password {TALDARENInitializer.AdminPassword}", out string output);
            // The program gets as far as opening and seeding the database, then ends with
            // NoLicense, and no login takes place.
            Assert.Equal(Program.NoLicense, exitCode);
            Assert.Contains($"Database {connection.Database} on 127.0.0.1 is open.", output);
            Assert.Contains("This licence server stand-in grants no licences.", output);
            Assert.EndsWith("No valid licence: the program ends." + Environment.NewLine, output);
            Assert.DoesNotContain("Logged in", output);

            // Without a file the saved profile is used: its wrong password ends the start with the server's own words.
            Assert.Equal(Program.NoConnection, Start("", out output));
            Assert.Contains("Access denied for user 'taldaren'", output);

            // A file that cannot be read ends the start.
            var broken = Path.Combine(hosts.Root, "broken.xml");
            // The XML is cut off, so it cannot be deserialized.
            File.WriteAllText(broken, "<DatabaseConnection><Name>");
            Assert.Equal(Program.NoConnection, Start($"\"{broken}\"", out output));
            Assert.EndsWith("The connection file " + broken + " cannot be read." + Environment.NewLine, output);

            // A DBResolver is registered with Services before a ConnectionManager opens the
            // context in this test process.
            Services.Register<IDBResolver>(new DBResolver());
            using (var context = new ConnectionManager(connection).GetTALDARENContext())
            {
                // The seeding adds one module row per ModuleType name and one special right per
                // Rights name.
                Assert.Equal(Enum.GetNames(typeof(ModuleType)).OrderBy(x => x), context.Modules.Select(x => x.Name).OrderBy(x => x).ToList());
                Assert.Equal(Enum.GetNames(typeof(Rights)).Length, context.SpecialRights.Count());
                // Single requires that the seeding created exactly one user, the administrator.
                var admin = context.Users.Single();
                Assert.Equal(TALDARENInitializer.AdminUserName, admin.UserName);
                Assert.True(admin.GeneralRoles.Single().IsAdmin);
                Assert.Equal(TALDARENInitializer.AdminRoleName, admin.Employee.Name);
                Assert.False(admin.Online);
                Assert.Null(context.ApplicationSettings.Single().License);
                // Dropping the database keeps repeated runs from accumulating databases.
                context.Database.Delete();
            }
        }
    }
}
