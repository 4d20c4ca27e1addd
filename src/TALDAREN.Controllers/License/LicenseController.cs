/*
 * Keeps the product license and each user's module seats. SyncLicense, ActivateLicense and
 * RequestTrialLicense get a license from the configured license server and store it encrypted in
 * the first ApplicationSettings row. They put the decoded copy in a static field that every
 * instance shares. GetLicenses and LicenseAvailable read that field, so seat counts stay at zero
 * until one of those methods has loaded a valid license. Each seat a user holds is one bit in
 * User.Modules, set or cleared through SwitchLicense and saved on every change. Server and parsing
 * failures are reported through OnDataError, not thrown.
 */
using TALDAREN.Model;
using BELVOVEX.Tools.Security;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Data.Entity;
using System.Linq;
using System.Net;

namespace TALDAREN.Controllers.License
{
    using TALDAREN.Controllers.Configuration;
    using TALDAREN.ResX;
    using Model;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using System.Reflection;

    public class LicenseController : DBControllerBase<TALDARENContext>
    {
        /// <summary>
        /// Base address of the license server, taken from the current connection settings.
        /// </summary>
        private readonly string licenseServer;
        /// <summary>
        /// Last decoded license. It is static so the static GetLicenses can read it and every
        /// instance sees the same value. Null means none has been loaded or the last attempt
        /// cleared it.
        /// </summary>
        private static License license;

        public LicenseController() : base()
        {
            var settings = Definitions.Config.GetCurrentConnection();
            licenseServer = settings.LicenseServer;
            // The trailing slash lets the fixed "api/..." paths be appended directly: a setting of
            // "srv" becomes "srv/", giving "srv/api/SyncAPI/".
            if (!licenseServer.EndsWith("/", StringComparison.Ordinal))
            {
                licenseServer += "/";
            }
        }

        /// <summary>
        /// Returns the stored license when allowed, otherwise asks the server. It returns null when
        /// settings, license text or code are missing, when the server answers Forbidden or with an
        /// empty body, and when the server cannot be used and CheckLastSync rejects the time since
        /// the last contact.
        /// </summary>
        public License SyncLicense(bool skipSync)
        {
            ApplicationSetting settings = context.ApplicationSettings.GetFirstOrDefault();
            if (settings == null || string.IsNullOrWhiteSpace(settings.License) || string.IsNullOrWhiteSpace(settings.Code))
            {
                return null;
            }
            Encryption x = new Encryption(EncryptionType.Rijndael);
            // The stored copy is used when the caller asks to skip syncing or a sync already
            // happened today. An inactive stored license is not returned here; it falls through to
            // the server call, even with skipSync set.
            if (
                skipSync ||
                (settings.LastSync != null && settings.LastSync.Value.Date == DateTime.Today)
                )
            {
                var text = x.DecryptText(settings.License, "ENCRYPTION_PASSWORD_PLACEHOLDER", "ENCRYPTION_SALT_PLACEHOLDER");
                license = JsonConvert.DeserializeObject<License>(text);
                if (license.IsActive)
                {
                    return license;
                }
            }
            try
            {
                var client = new RestClient(licenseServer + "api/SyncAPI/");
                var request = new RestRequest("Synchronize", Method.GET);
                SyncLicenseDTO dto = new SyncLicenseDTO
                {
                    Company = settings.CompanyName,
                    Code = settings.Code,
                    Version = $"TALDAREN {Model.Globals.ApplicationVersion.ToString(3)}"
                };
                // The DTO travels as JSON, encrypted with the same password and salt used for
                // every license text in this class, in the single "text" parameter of a GET
                // request.
                var content = JsonConvert.SerializeObject(dto);
                var encryptedValue = x.EncryptText(content, "ENCRYPTION_PASSWORD_PLACEHOLDER", "ENCRYPTION_SALT_PLACEHOLDER");
                request.AddParameter("text", encryptedValue);
                IRestResponse response = client.Get(request);
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    // CleanContent strips surrounding quotes. An empty body returns null without
                    // touching the stored settings.
                    string content2 = CleanContent(response.Content);
                    if (content2 == null)
                    {
                        return null;
                    }
                    var text = x.DecryptText(content2, "ENCRYPTION_PASSWORD_PLACEHOLDER", "ENCRYPTION_SALT_PLACEHOLDER");
                    var temporaryLicense = JsonConvert.DeserializeObject<License>(text);
                    settings.Code = temporaryLicense.Code;
                    settings.CompanyName = temporaryLicense.Company;
                    // The still-encrypted text is stored, matching what the cached path and the
                    // fallback at the end decrypt. LastSync is set to now, so later calls today
                    // use the stored copy.
                    settings.License = content2;
                    settings.LastServerConnection = DateTime.Now;
                    settings.LastSync = DateTime.Now;
                    context.SaveChanges();
                    license = temporaryLicense;
                    return temporaryLicense;
                }
                else if (response.StatusCode == HttpStatusCode.Forbidden)
                {
                    // Forbidden gets no grace period: the error carries the server's message and
                    // the method returns null. If ExtractResponseMessage gives null, only the base
                    // message and a newline remain.
                    OnDataError(new ApplicationException(TALDAREN.MessageLicenseInternetConnectionRequiredError + Environment.NewLine + (ExtractResponseMessage(response))));
                    return null;
                }
                else if (!CheckLastSync(settings))
                {
                    // Any other status goes through CheckLastSync. If the grace period still
                    // holds, control leaves the try and reaches the stored-copy fallback below.
                    return null;
                }
            }
            catch
            {
                // Network errors, and any exception from decrypting, parsing or saving the server
                // reply, take the same grace-period path as an unexpected status.
                if (!CheckLastSync(settings))
                {
                    return null;
                }
            }
            // Reached only after CheckLastSync accepted working without the server. It decrypts
            // the stored license and caches it in the static field.
            var text2 = x.DecryptText(settings.License, "ENCRYPTION_PASSWORD_PLACEHOLDER", "ENCRYPTION_SALT_PLACEHOLDER");
            license = JsonConvert.DeserializeObject<License>(text2);
            return license;
        }

        /// <summary>
        /// Allows work without the server for up to 15 days after the last successful contact. Days
        /// are whole days, truncated, and a missing LastServerConnection counts as 0. Example: a
        /// contact 10 days and some hours ago gives days 10, so it returns true and the message
        /// shows 15 - 10 + 1 = 6. After 16 full days it returns false.
        /// </summary>
        private bool CheckLastSync(ApplicationSetting settings)
        {
            int daysLicenseValid = 15;
            int days = 0;
            if (settings.LastServerConnection != null)
            {
                // Math.Max keeps days at 0 when LastServerConnection lies in the future.
                days = Math.Max((DateTime.Now - settings.LastServerConnection.Value).Days, 0);
            }
            if (days > daysLicenseValid)
            {
                OnDataError(new ApplicationException(TALDAREN.MessageLicenseInternetConnectionRequiredError));
                // Clearing the static license makes GetLicenses report 0 seats for every counted
                // module.
                license = null;
                return false;
            }
            else
            {
                // Setting LastSync to now makes later SyncLicense calls today take the stored-copy
                // path and skip the server. OnDataError still reports the remaining days, even
                // though the method returns true.
                settings.LastSync = DateTime.Now;
                context.SaveChanges();
                OnDataError(new ApplicationException(string.Format(TALDAREN.MessageLicenseServerConnectError, daysLicenseValid - days + 1)));
                return true;
            }
        }

        /// <summary>
        /// Activates a license for the code and company in dto and stores the result the way
        /// SyncLicense does. If no settings row exists, one is created and saved first, so that row
        /// remains even if activation fails. Any failure goes to OnDataError, clears the static
        /// license and returns null.
        /// </summary>
        public License ActivateLicense(SyncLicenseDTO dto)
        {
            try
            {
                var settings = context.ApplicationSettings;
                var result = settings.GetFirstOrDefault();
                if (result == null)
                {
                    // GetCallingAssembly gives the assembly of the code that called
                    // ActivateLicense, and the new row takes that assembly's first three version
                    // parts.
                    var ass = Assembly.GetCallingAssembly();
                    AssemblyName name = ass.GetName();
                    result = new ApplicationSetting
                    {
                        CompanyName = dto.Company,
                        Version = name.Version.ToString(3),
                    };
                    context.ApplicationSettings.Add(result);
                    context.SaveChanges();
                }

                var client = new RestClient(licenseServer + "api/LicenseAPI/");
                var request = new RestRequest("Activate", Method.GET);
                Encryption x = new Encryption(EncryptionType.Rijndael);
                var content = JsonConvert.SerializeObject(dto);
                var encryptedValue = x.EncryptText(content, "ENCRYPTION_PASSWORD_PLACEHOLDER", "ENCRYPTION_SALT_PLACEHOLDER");
                request.AddParameter("text", encryptedValue);
                IRestResponse response = client.Get(request);
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    // Same body handling as SyncLicense: quotes are stripped, an empty body
                    // returns null, and the still-encrypted text is what gets stored.
                    string content2 = CleanContent(response.Content);
                    if (content2 == null)
                    {
                        return null;
                    }
                    var text = x.DecryptText(content2, "ENCRYPTION_PASSWORD_PLACEHOLDER", "ENCRYPTION_SALT_PLACEHOLDER");
                    license = JsonConvert.DeserializeObject<License>(text);
                    result.Code = license.Code;
                    result.CompanyName = license.Company;
                    result.License = content2;
                    result.LastServerConnection = DateTime.Now;
                    result.LastSync = DateTime.Now;
                    context.SaveChanges();
                    return license;
                }
                // A non-OK reply reports RestSharp's transport error or the server's Message
                // field.
                OnDataError(new ApplicationException(ExtractResponseMessage(response)));
                license = null;
            }
            catch (Exception ex)
            {
                OnDataError(ex);
                license = null;
            }
            return null;
        }

        /// <summary>
        /// Requests a trial license with company, name and email as plain query parameters. Nothing
        /// is encrypted on the way out, and RestSharp turns the reply straight into a License. The
        /// license is encrypted locally before storing, so the settings row holds the same form as
        /// a server-issued license.
        /// </summary>
        public License RequestTrialLicense(RequestLicenseDTO dto)
        {
            try
            {
                var settings = context.ApplicationSettings;
                var result = settings.GetFirstOrDefault();
                if (result == null)
                {
                    var ass = Assembly.GetCallingAssembly();
                    AssemblyName name = ass.GetName();
                    result = new ApplicationSetting
                    {
                        CompanyName = dto.Company,
                        Version = name.Version.ToString(3),
                    };
                    context.ApplicationSettings.Add(result);
                    context.SaveChanges();
                }

                var client = new RestClient(licenseServer + "api/LicenseAPI/");
                var request = new RestRequest("GetTrial", Method.GET);
                request.AddParameter("company", dto.Company);
                request.AddParameter("name", dto.Name);
                request.AddParameter("email", dto.EmailAddress);
                var response = client.Get<License>(request);
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    license = response.Data;
                    Encryption x = new Encryption(EncryptionType.Rijndael);
                    var content = JsonConvert.SerializeObject(license);
                    var encryptedValue = x.EncryptText(content, "ENCRYPTION_PASSWORD_PLACEHOLDER", "ENCRYPTION_SALT_PLACEHOLDER");
                    result.License = encryptedValue;
                    result.Code = license.Code;
                    // LastSync is left as it was, so whether the next SyncLicense uses the stored
                    // copy depends on its earlier value.
                    result.LastServerConnection = DateTime.Now;
                    result.CompanyName = license.Company;
                   
                    context.SaveChanges();
                    return license;
                }
                OnDataError(new ApplicationException(ExtractResponseMessage(response)));
                license = null;
            }
            catch (Exception ex)
            {
                OnDataError(ex);
                license = null;
            }
            return null;
        }

        /// <summary>
        /// Null or whitespace gives null. When the text both starts and ends with a double quote,
        /// Trim removes every leading and trailing quote, not just one pair: "\"abc\"" becomes
        /// "abc". Other text is returned unchanged.
        /// </summary>
        private static string CleanContent(string content)
        {
            if (!string.IsNullOrWhiteSpace(content))
            {
                if (content.StartsWith("\"", StringComparison.Ordinal) && content.EndsWith("\"", StringComparison.Ordinal))
                {                    
                    return content.Trim('"');
                }
                return content;
            }
            return null;
        }

        /// <summary>
        /// TRUE if more licenses are available than taken for this module.
        /// </summary>
        public bool LicenseAvailable(Model.ModuleType type)
        {
            int taken = 0;
            // GetLicenses returns null for modules without a seat limit, and those are always
            // available. With no valid license it returns 0, so every counted module is
            // unavailable. UserPermissions, Help, Options and types without a case still return
            // true from the switch below.
            var licenses = GetLicenses(type);
            int count;
            if (licenses == null)
            {
                return true;
            }
            else
            {
                count = (int)licenses;
            }
            // taken is the number of users whose Modules has the flag. Projects and BidList share
            // one flag, as do Drawings and DrawingLogs, so each pair draws on one pool.
            switch (type)
            {
                case ModuleType.AddressBook:
                    taken = LicenseHelper.CountLicenses(context.Users, LicenseHelper.ModuleFlag.Addresses);
                    break;

                case ModuleType.Acquisition:
                    taken = LicenseHelper.CountLicenses(context.Users, LicenseHelper.ModuleFlag.Acquisition);
                    break;

                case ModuleType.Projects:
                case ModuleType.BidList:
                    taken = LicenseHelper.CountLicenses(context.Users, LicenseHelper.ModuleFlag.Projects);
                    break;

                case ModuleType.ProjectPerformance:
                    taken = LicenseHelper.CountLicenses(context.Users, LicenseHelper.ModuleFlag.ProjectPerformance);
                    break;

                case ModuleType.Links:
                    taken = LicenseHelper.CountLicenses(context.Users, LicenseHelper.ModuleFlag.Links);
                    break;

                case ModuleType.DailyReports:
                    taken = LicenseHelper.CountLicenses(context.Users, LicenseHelper.ModuleFlag.DailyReports);
                    break;

                case ModuleType.ConcreteReports:
                    taken = LicenseHelper.CountLicenses(context.Users, LicenseHelper.ModuleFlag.ConcreteReports);
                    break;

                case ModuleType.Deficiencies:
                    taken = LicenseHelper.CountLicenses(context.Users, LicenseHelper.ModuleFlag.Deficiencies);
                    break;

                case ModuleType.Drawings:
                case ModuleType.DrawingLogs:
                    taken = LicenseHelper.CountLicenses(context.Users, LicenseHelper.ModuleFlag.Drawings);
                    break;

                case ModuleType.Meetings:
                    taken = LicenseHelper.CountLicenses(context.Users, LicenseHelper.ModuleFlag.Meetings);
                    break;

                case ModuleType.Photos:
                    taken = LicenseHelper.CountLicenses(context.Users, LicenseHelper.ModuleFlag.Photos);
                    break;

                case ModuleType.Time:
                    taken = LicenseHelper.CountLicenses(context.Users, LicenseHelper.ModuleFlag.Time);
                    break;

                case ModuleType.ToDo:
                    taken = LicenseHelper.CountLicenses(context.Users, LicenseHelper.ModuleFlag.Todo);
                    break;

                case ModuleType.UserPermissions:
                case ModuleType.Help:
                case ModuleType.Options:
                    return true;

                case ModuleType.Schedule:
                    taken = LicenseHelper.CountLicenses(context.Users, LicenseHelper.ModuleFlag.Schedules);
                    break;

                case ModuleType.QC:
                    taken = LicenseHelper.CountLicenses(context.Users, LicenseHelper.ModuleFlag.QC);
                    break;

                default:
                    return true;
            }
            // A module is available only while seats exceed holders: 5 seats with 4 flagged users
            // gives true, with 5 gives false.
            return count > taken;
        }

        /// <summary>
        /// Seat count for a module from the static license. It is 0 when no license is loaded or
        /// the license is not valid, null for modules without a seat limit, and otherwise the
        /// matching license property. Paired module types map to the same property as in
        /// LicenseAvailable.
        /// </summary>
        public static int? GetLicenses(Model.ModuleType type)
        {
            if (license == null || !license.IsValid)
            {
                return 0;
            }
            switch (type)
            {
                case ModuleType.AddressBook:
                    return license.Addresses;

                case ModuleType.Acquisition:
                    return license.Acquisition;

                case ModuleType.Projects:
                case ModuleType.BidList:
                    return license.Projects;

                case ModuleType.ProjectPerformance:
                    return license.ProjectPerformance;

                case ModuleType.Links:
                    return license.Links;

                case ModuleType.DailyReports:
                    return license.DailyReports;

                case ModuleType.Deficiencies:
                    return license.Deficiencies;

                case ModuleType.Drawings:
                case ModuleType.DrawingLogs:
                    return license.Drawings;

                case ModuleType.Meetings:
                    return license.Meetings;

                case ModuleType.Photos:
                    return license.Photos;

                case ModuleType.Time:
                    return license.Time;

                case ModuleType.ToDo:
                    return license.Todo;

                case ModuleType.UserPermissions:
                case ModuleType.Help:
                case ModuleType.Options:
                    return null;

                case ModuleType.Schedule:
                    return license.Schedules;

                case ModuleType.QC:
                    return license.QC;

                case ModuleType.ConcreteReports:
                    return license.ConcreteReports;

                default:
                    return null;
            }
        }

        /// <summary>
        /// Mark that the user occupies one license for the module
        /// </summary>
        public void TakeLicense(ModuleType type, string userName)
        {
            SwitchLicense(type, userName, true);
        }

        /// <summary>
        /// Mark the user has freed one license in the module.
        /// </summary>
        public void ReleaseLicense(ModuleType type, string userName)
        {
            SwitchLicense(type, userName, false);
        }

        /// <summary>
        /// Tests the module's bit in user.Modules. A null user, and any type without a case, give
        /// false.
        /// </summary>
        public static bool UserHasLicense(ModuleType type, User user)
        {
            if (user == null)
            {
                return false;
            }
            LicenseHelper.ModuleFlag modules = (LicenseHelper.ModuleFlag)user.Modules;
            switch (type)
            {
                case ModuleType.AddressBook:
                    return modules.HasFlag(LicenseHelper.ModuleFlag.Addresses);

                case ModuleType.Acquisition:
                    return modules.HasFlag(LicenseHelper.ModuleFlag.Acquisition);

                case ModuleType.Projects:
                case ModuleType.BidList:
                    return modules.HasFlag(LicenseHelper.ModuleFlag.Projects);

                case ModuleType.ProjectPerformance:
                    return modules.HasFlag(LicenseHelper.ModuleFlag.ProjectPerformance);

                case ModuleType.Links:
                    return modules.HasFlag(LicenseHelper.ModuleFlag.Links);

                case ModuleType.DailyReports:
                    return modules.HasFlag(LicenseHelper.ModuleFlag.DailyReports);

                case ModuleType.Deficiencies:
                    return modules.HasFlag(LicenseHelper.ModuleFlag.Deficiencies);

                case ModuleType.Photos:
                    return modules.HasFlag(LicenseHelper.ModuleFlag.Photos);

                case ModuleType.Meetings:
                    return modules.HasFlag(LicenseHelper.ModuleFlag.Meetings);

                case ModuleType.Drawings:
                case ModuleType.DrawingLogs:
                    return modules.HasFlag(LicenseHelper.ModuleFlag.Drawings);

                case ModuleType.QC:
                    return modules.HasFlag(LicenseHelper.ModuleFlag.QC);

                case ModuleType.Time:
                    return modules.HasFlag(LicenseHelper.ModuleFlag.Time);

                case ModuleType.ToDo:
                    return modules.HasFlag(LicenseHelper.ModuleFlag.Todo);

                case ModuleType.Schedule:
                    return modules.HasFlag(LicenseHelper.ModuleFlag.Schedules);

                default:
                    return false;
            }
        }

        /// <summary>
        /// Sets or clears one module bit for the named user and saves. An unknown user name does
        /// nothing, and a type without a case saves the flags unchanged. No seat count is checked,
        /// so TakeLicense sets the bit even when LicenseAvailable would return false.
        /// </summary>
        private void SwitchLicense(Model.ModuleType type, string userName, bool takeIt)
        {
            var query = from x in context.Users
                        where x.UserName == userName
                        select x;
            User user = query.GetFirstOrDefault();
            if (user == null)
            {
                return;
            }
            LicenseHelper.ModuleFlag modules = (LicenseHelper.ModuleFlag)user.Modules;
            switch (type)
            {
                case ModuleType.AddressBook:
                    modules = LicenseHelper.SetFlag(modules, LicenseHelper.ModuleFlag.Addresses, takeIt);
                    break;

                case ModuleType.Acquisition:
                    modules = LicenseHelper.SetFlag(modules, LicenseHelper.ModuleFlag.Acquisition, takeIt);
                    break;

                case ModuleType.Projects:
                case ModuleType.BidList:
                    modules = LicenseHelper.SetFlag(modules, LicenseHelper.ModuleFlag.Projects, takeIt);
                    break;

                case ModuleType.ProjectPerformance:
                    modules = LicenseHelper.SetFlag(modules, LicenseHelper.ModuleFlag.ProjectPerformance, takeIt);
                    break;

                case ModuleType.Links:
                    modules = LicenseHelper.SetFlag(modules, LicenseHelper.ModuleFlag.Links, takeIt);
                    break;

                case ModuleType.DailyReports:
                    modules = LicenseHelper.SetFlag(modules, LicenseHelper.ModuleFlag.DailyReports, takeIt);
                    break;

                case ModuleType.ConcreteReports:
                    modules = LicenseHelper.SetFlag(modules, LicenseHelper.ModuleFlag.ConcreteReports, takeIt);
                    break;

                case ModuleType.Deficiencies:
                    modules = LicenseHelper.SetFlag(modules, LicenseHelper.ModuleFlag.Deficiencies, takeIt);
                    break;

                case ModuleType.Photos:
                    modules = LicenseHelper.SetFlag(modules, LicenseHelper.ModuleFlag.Photos, takeIt);
                    break;

                case ModuleType.Meetings:
                    modules = LicenseHelper.SetFlag(modules, LicenseHelper.ModuleFlag.Meetings, takeIt);
                    break;

                case ModuleType.Drawings:
                case ModuleType.DrawingLogs:
                    modules = LicenseHelper.SetFlag(modules, LicenseHelper.ModuleFlag.Drawings, takeIt);
                    break;

                case ModuleType.QC:
                    modules = LicenseHelper.SetFlag(modules, LicenseHelper.ModuleFlag.QC, takeIt);
                    break;

                case ModuleType.Time:
                    modules = LicenseHelper.SetFlag(modules, LicenseHelper.ModuleFlag.Time, takeIt);
                    break;

                case ModuleType.ToDo:
                    modules = LicenseHelper.SetFlag(modules, LicenseHelper.ModuleFlag.Todo, takeIt);
                    break;

                case ModuleType.Schedule:
                    modules = LicenseHelper.SetFlag(modules, LicenseHelper.ModuleFlag.Schedules, takeIt);
                    break;
            }
            user.Modules = (int)modules;
            SaveChanges();
        }

        public void ReleaseAllLicenses()
        {
            var query = from x in context.Users
                        select x.UserName;
            // User names are read into a list first, so the queries and saves in the loop run
            // after the name query has been fully read.
            List<string> users = query.ToList();
            foreach (var user in users)
            {
                ReleaseUserLicenses(user);
            }
        }

        public string GetCompanyName()
        {
            // Returns null when no settings row exists; this method does not create one.
            var settings = context.ApplicationSettings.FirstOrDefault();
            return settings?.CompanyName;
        }

        /// <summary>
        /// Marks the user offline, clears the session and releases every module. The Online and
        /// Session changes have no save of their own: the SaveChanges inside the first
        /// SwitchLicense call writes them with the flag change. An unknown user name changes
        /// nothing.
        /// </summary>
        public void ReleaseUserLicenses(string userName)
        {
            var query = from x in context.Users
                        where x.UserName == userName
                        select x;
            User user = query.GetFirstOrDefault();
            if (user != null)
            {
                user.Online = false;
                user.Session = null;
                foreach (ModuleType type in Enum.GetValues(typeof(ModuleType)))
                {
                    ReleaseLicense(type, userName);
                }
            }
        }

        /// <summary>
        /// Prefers RestSharp's transport error. Otherwise it reads the body as a flat string
        /// dictionary and returns its Message entry. A body that is not such an object, or that
        /// lacks the key, gives null because the parse exception is swallowed.
        /// </summary>
        private static string ExtractResponseMessage(IRestResponse response)
        {
            if (!string.IsNullOrWhiteSpace(response.ErrorMessage))
            {
                return response.ErrorMessage;
            }
            else
            {
                try
                {
                    var data = JsonConvert.DeserializeObject<Dictionary<string, string>>(response.Content);
                    if (data.ContainsKey("Message"))
                    {
                        return data["Message"];
                    }
                }
                catch(Exception) { }
            }
            return null;
        }

    }

    /// <summary>
    /// Sent field by field as the company, name and email query parameters of GetTrial.
    /// </summary>
    public class RequestLicenseDTO
    {
        public string Name { get; set; }
        public string Company { get; set; }
        public string EmailAddress { get; set; }
    }

    /// <summary>
    /// Serialized to JSON and encrypted before sending. Version is "TALDAREN" followed by the first
    /// three parts of the application version.
    /// </summary>
    public class SyncLicenseDTO
    {
        public string Code { get; set; }
        public string Company { get; set; }
        public string Version { get; set; }
    }
}
