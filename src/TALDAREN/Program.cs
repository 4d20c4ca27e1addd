/*
 * The start program. It registers the logger and the database backends, loads the connection settings, opens the
 * database (created and seeded on first use) and checks the licence. Only with a valid licence does it log the user in
 * and list the modules visible to that user.
 *
 *   TALDAREN.exe [connection file] [-company NAME -code CODE] [-user NAME -password PASSWORD]
 *
 * Without a connection file the profiles come from Globals' settings path and the first one is used; a given file's
 * connection is used even where a saved profile has its name, and a file that cannot be read ends the program.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BELVOVEX.Log;
using BELVOVEX.Log.Decorators;
using BELVOVEX.Log.Loggers;
using BELVOVEX.Log.Providers;
using BELVOVEX.Tools.Infrastructure;
using TALDAREN.Controllers.Configuration;
using TALDAREN.Controllers.License;
using TALDAREN.Controllers.Users;
using TALDAREN.DB;
using TALDAREN.Model;

namespace TALDAREN
{
    public static class Program
    {
        public const int NoConnection = 1, NoLicense = 2, LoginFailed = 3;

        public static int Main(string[] args)
        {
            var logger = new TimeStampDecorator(new SimpleFileLogger(Path.Combine(Globals.SettingsFolder, "TALDAREN.log"), true));
            LogBook.Instance.RegisterLogger(logger, LogDetail.Information);
            try
            {
                return Run(args);
            }
            catch (Exception ex)
            {
                // The innermost exception says the cause (for MariaDB e.g. "Access denied for user ...").
                var cause = ex.GetBaseException();
                LogBook.Instance.Add(new ExceptionLogProvider(cause));
                Console.WriteLine(cause.Message);
                return NoConnection;
            }
            finally
            {
                logger.Flush();
            }
        }

        private static int Run(string[] args)
        {
            var options = new Dictionary<string, string>();
            string connectionFile = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i].StartsWith("-", StringComparison.Ordinal) && i + 1 < args.Length)
                    options[args[i].TrimStart('-').ToLowerInvariant()] = args[++i];
                else
                    connectionFile = args[i];
            }

            Services.Register<IDBResolver>(new DBResolver());
            Definitions.Message += (sender, e) => Console.WriteLine(e.Message);
            var config = Definitions.Config;
            var connection = connectionFile != null ? Definitions.LoadDatabaseConnection(connectionFile) : config.Connections.FirstOrDefault();
            if (connectionFile != null && connection != null)
            {
                // First in the list, so that the current connection by this name is the file's, not a saved profile's.
                config.Connections.Insert(0, connection);
            }
            if (connection == null || !config.SetCurrentConnection(connection.Name))
            {
                Console.WriteLine(connectionFile != null
                    ? "The connection file " + connectionFile + " cannot be read."
                    : "No database connection: give a connection file or save one in " + Globals.TALDARENSettingsSavePath + ".");
                return NoConnection;
            }

            var manager = new ConnectionManager(config.GetCurrentConnection());
            using (var context = manager.GetTALDARENContext())
            {
                context.Database.Initialize(false);
            }
            Console.WriteLine("Database " + connection.Database + " on " + manager.GetServer() + " is open.");

            var licenseController = new LicenseController();
            licenseController.DataError += (sender, e) => Console.WriteLine(e.ErrorException.Message);
            var license = licenseController.SyncLicense(false);
            if (license == null && options.ContainsKey("company") && options.ContainsKey("code"))
            {
                license = licenseController.ActivateLicense(new SyncLicenseDTO { Company = options["company"], Code = options["code"], Version = $"TALDAREN {Globals.ApplicationVersion.ToString(3)}" });
            }
            if (license == null || !(license.IsActive && license.IsValid))
            {
                Console.WriteLine("No valid licence: the program ends.");
                return NoLicense;
            }

            options.TryGetValue("user", out string userName);
            options.TryGetValue("password", out string password);
            var userController = new UserController(manager);
            if (userName == null || !userController.IsPasswordValid(userName, password ?? "") || !userController.CanCreateSession(userName))
            {
                Console.WriteLine("Login failed.");
                return LoginFailed;
            }
            userController.RefreshSession(userName);
            userController.LoginUser(userName);
            Console.WriteLine("Logged in as " + userName + ". Modules:");
            foreach (ModuleType module in Enum.GetValues(typeof(ModuleType)))
            {
                if (userController.ModuleVisibleToUser(userName, module))
                    Console.WriteLine("  " + module);
            }
            userController.LogoutUser(userName);
            userController.CloseSession(userName);
            return 0;
        }
    }
}
