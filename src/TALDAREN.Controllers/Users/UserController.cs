/*
 * Manages user accounts on top of the data context. It looks up users, checks and sets password
 * hashes, and collects roles, special rights and modules at general and project level. It also
 * records logins and session tokens. SetUserData and SetCurrentProject copy the loaded user's
 * project, employee, language, regions and admin flag into the shared UserSession singleton. The
 * role lookups build on GetUser, and the right and module lists are flattened from those roles
 * without repeats. A session is stored on the user as an encrypted name-and-expiry string that
 * RefreshSession writes and CanCreateSession reads back.
 */
using TALDAREN.Model;
using BELVOVEX.Tools.Security;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security;
using System.Linq.Expressions;
using TALDAREN.Controllers.Configuration;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Reflection;
using System.Globalization;
using Module = TALDAREN.Model.Module;

namespace TALDAREN.Controllers.Users
{
	public class UserController : TALDARENController
	{
		/// <summary>
		/// Session lifetime in minutes, added to the current time by RefreshSession.
		/// </summary>
		private const int SessionDuration = 30;

		public UserController() : base()	{	}
		public UserController(ConnectionManager connectionManager) : base(connectionManager) { }

		public User GetUser(string userName)
		{
			// Both sides are lowered, so the match ignores case: "Alice" finds a stored "ALICE".
			userName = userName.ToLower();
			IQueryable<User> query = from i in context.Users where i.UserName.ToLower() == userName select i;
			return Executor.GetFirstOrDefault(query);
		}

		public void SetPassword(string userName, string newPassword)
		{
			User user = GetUser(userName);
			if (user == null)
				return;
			user.PasswordHash = PasswordHelper.GetPasswordHash(newPassword.ToString());
		}

		public bool IsPasswordValid(string userName, string password)
		{
			User user = GetUser(userName);
			if (user == null)
				return false;
			// A user with no stored hash passes only when no password is given, and a null
			// password against a stored hash fails.
			if (user.PasswordHash == null && password == null)
				return true;
			if (password == null)
				return false;
			string passwordHash = PasswordHelper.GetPasswordHash(password);
			return user.PasswordHash == passwordHash;
		}

		public bool HasPassword(string userName)
		{
			// Unlike GetUser, the name is compared as given, without lowering case.
			IQueryable<User> query = from x in context.Users where x.UserName == userName select x;
			User user = Executor.GetFirstOrDefault(query);
			return user != null && user.PasswordHash != null;
		}

		public bool SetCurrentProject(string userName, int projectID)
		{
			User user = GetUser(userName);
			if (user == null)
				return false;
			Project project = (from x in context.Projects where x.ID == projectID select x).FirstOrDefault();
			user.Project = project;
			// The choice is saved before the shared session is updated, so the stored user and
			// UserSession agree.
			SaveChanges();

			UserSession.Instance.CurrentProject = project.Name;
			UserSession.Instance.CurrentProjectID = project.ID;
			return true;
		}

		private List<Role> GetGeneralRoles(string userName)
		{
			User user = GetUser(userName);
			if (user == null)
				return null;
			// General roles are those not flagged as project based that list this user.
			IQueryable<Role> query = from x in context.Roles where !x.IsProjectBased && x.Users.Any(y => y.ID == user.ID) select x;
			return Executor.GetList(query);
		}

		private List<Role> GetGeneralProjectRoles(string userName)
		{
			User user = GetUser(userName);
			if (user == null)
				return null;
			IQueryable<Role> query = from x in context.Roles where x.IsProjectBased && x.Users.Any(y => y.ID == user.ID) select x;
			return Executor.GetList(query);
		}

		private List<Role> GetProjectRoles(string userName, int projectID)
		{
			// Starts empty, so an unknown user yields an empty list rather than null.
			List<Role> roles = new List<Role>();
			User user = GetUser(userName);
			if (user != null)
			{
				roles = GetGeneralProjectRoles(userName);
				// Adds the roles assigned to this user for this one project to the project-based
				// roles the user holds everywhere, and Contains skips any role already in the
				// list.
				IQueryable<Role> query = from x in context.Roles where x.Projects.Any(y => y.ProjectID == projectID && y.UserID == user.ID) select x;
				foreach (var role in Executor.GetList(query))
					if (!roles.Contains(role))
						roles.Add(role);
			}
			return roles;
		}

		public List<SpecialRight> GetGeneralSpecialRights(string userName)
		{
			List<SpecialRight> rights = new List<SpecialRight>();
			List<Role> roles = GetGeneralRoles(userName);
			if (roles != null)
			{
				foreach (var role in roles)
				{
					foreach (var right in role.Rights)
					{
						// Null rights and rights repeated across roles are skipped, so each right
						// appears once.
						if (right != null && !rights.Contains(right))
							rights.Add(right);
					}
				}
			}
			return rights;
		}

		public List<SpecialRight> GetProjectSpecialRights(string userName, int projectID)
		{
			List<SpecialRight> rights = new List<SpecialRight>();
			List<Role> roles = GetProjectRoles(userName, projectID);
			if (roles != null)
			{
				foreach (var role in roles)
				{
					foreach (var right in role.Rights)
					{
						if (!rights.Contains(right))
							rights.Add(right);
					}
				}
			}
			return rights;
		}

		public List<Module> GetGeneralModules(string userName)
		{
			List<Module> modules = new List<Module>();
			List<Role> roles = GetGeneralRoles(userName);
			if (roles != null)
			{
				foreach (var role in roles)
				{
					foreach (var right in role.Rights)
					{
						// Rights with no module add nothing.
						if (right.Module != null && !modules.Contains(right.Module))
							modules.Add(right.Module);
					}
				}
			}
			return modules;
		}

		public List<Module> GetProjectModules(string userName, int projectID)
		{
			List<Module> modules = new List<Module>();
			List<Role> roles = GetProjectRoles(userName, projectID);
			if (roles != null)
			{
				foreach (var role in roles)
				{
					foreach (var right in role.Rights)
					{
						if (!modules.Contains(right.Module))
							modules.Add(right.Module);
					}
				}
			}
			return modules;
		}

		public void SetUserData(string userName, string password, string language)
		{
			// Project, roles and employee are loaded with the user, since all three are read
			// below.
			IQueryable<User> query = from x in context.Users.Include(x => x.Project).Include(x => x.GeneralRoles).Include(x => x.Employee)
									 where x.UserName == userName
									 select x;
			User user = Executor.GetFirstOrDefault(query);
			if (user == null)
				throw new DataException("User " + userName + " not found.");

			// A mismatch throws, so the shared session is filled only after both the name and the
			// password match.
			string passwordHash = PasswordHelper.GetPasswordHash(password);
			if (user.PasswordHash != passwordHash)
				throw new SecurityException("Wrong Password.");

			// Fields with no source here keep whatever the session already held.
			if (user.Project != null)
			{
				UserSession.Instance.CurrentProject = user.Project.Name;
				UserSession.Instance.CurrentProjectID = user.Project.ID;
			}
			if (user.Employee != null)
			{
				UserSession.Instance.Employee = user.Employee.Name;
				UserSession.Instance.EmployeeID = user.Employee.ID;
			}
			if (!String.IsNullOrWhiteSpace(language))
				UserSession.Instance.Language = language.ToLower();
			// Regions are added to the existing list and never cleared, and each ID is kept once;
			// only roles that have a region contribute.
			foreach (var role in user.GeneralRoles)
			{
				if (role.RegionID.HasValue)
				{
					if (!UserSession.Instance.Regions.Contains(role.RegionID.Value))
						UserSession.Instance.Regions.Add(role.RegionID.Value);
				}
			}
			UserSession.Instance.UserName = userName;
			UserSession.Instance.IsAdmin = user.GeneralRoles.Any(x => x.IsAdmin);
		}

		/// <summary>
		/// Checks weather a user has access on a module...
		/// </summary>
		public bool ModuleVisibleToUser(string userName, ModuleType module)
		{
			// Configuration gates come first: without a file server the PDF module is hidden, and
			// without an SMTP server the mail module is, even for admins.
			if (module == ModuleType.PUBLICATION_PDF && !connectionManager.UseFileServer)
				return false;
			if (module == ModuleType.ADMIN_MAIL && !connectionManager.UseSMTPServer)
				return false;

			IQueryable<User> query = from x in context.Users.Include(x => x.GeneralRoles).Include(x => x.VisibleProjects.Select(y => y.Project)).Include(x => x.Employee)
									 where x.UserName == userName
									 select x;
			User user = Executor.GetFirstOrDefault(query);
			if (user == null)
				return false;
			if (user.GeneralRoles.Any(x => x.IsAdmin))
				return true;
			// Modules match by name against the enum's text, so ModuleType.ADMIN_MAIL needs a
			// Module named "ADMIN_MAIL".
			if (user.GeneralRoles.Any(x => x.Rights.Any(y => y.Module.Name == module.ToString())))
				return true;
			// Project roles count only for the visible project equal to the user's current
			// ProjectID.
			if (user.VisibleProjects.Any(x => x.ProjectID == user.ProjectID && x.Roles.Any(y => y.Rights.Any(z => z.Module.Name == module.ToString()))))
				return true;
			return false;
		}

		public void LoginUser(string userName)
		{
			// Earlier open logins for this name get a logout date before the new one is added;
			// calling this afterwards would close the new login too.
			LogoutUser(userName);
			User user = GetUser(userName);
			if (user != null)
				user.Online = true;
			Login login = new Login()
			{
				LoginDate = DateTime.Now,
				Host = System.Environment.MachineName,
				OS = System.Environment.OSVersion.VersionString,
				Domain = System.Environment.UserDomainName
			};
			Assembly entryAssembly = Assembly.GetEntryAssembly();
			login.Framework = entryAssembly.ImageRuntimeVersion;
			AssemblyName name = entryAssembly.GetName();
			login.Version = name.Version.ToString(3);
			login.User = userName;
			context.Logins.Add(login);
			context.SaveChanges();
		}

		public void LogoutUser(string userName)
		{
			User user = GetUser(userName);
			if (user != null)
				user.Online = false;
			IQueryable<Login> query = from x in context.Logins where x.User == userName && x.LogoutDate == null select x;

			// Every open login for the name gets the same logout time.
			foreach (var login in Executor.GetList(query))
			{
				login.LogoutDate = DateTime.Now;
			}
			// A concurrency conflict on save is swallowed, so logging out does not throw when
			// those rows were changed elsewhere.
			try
			{
				context.SaveChanges();
			}
			catch(DbUpdateConcurrencyException)
			{ }
		}

		public bool CanCreateSession(string userName)
		{
			User user = GetUser(userName);
			if (user == null)
				return false;
			if (String.IsNullOrWhiteSpace(user.Session))
				return true;
			// A token whose name part differs from userName decodes to DateTime.MinValue and so
			// counts as expired.
			DateTime sessionValidTo = GetDate(userName, user.Session);
			// If the session was refreshed at 10:00, the token lasts until 10:30: a check at 10:15
			// returns false, and one at 10:31 returns true.
			if (sessionValidTo > DateTime.Now)
				return false;
			return true;
		}

		public void CloseSession(string userName)
		{
			User user = GetUser(userName);
			user.Session = null;
			user.Online = false;
			// Clears the token, online flag and module count, so CanCreateSession allows a new
			// session at once.
			user.Modules = 0;
			SaveChanges();
		}

		public void RefreshSession(string userName)
		{
			User user = GetUser(userName);
			user.Session = GetSessionID(userName, DateTime.Now.AddMinutes(SessionDuration));
			SaveChanges();
		}

		private string GetSessionID(string userName, DateTime date)
		{
			// The token text is the name, a bar, and the expiry in the culture-independent
			// sortable "s" format (yyyy-MM-ddTHH:mm:ss).
			string session = userName + "|" + date.ToString("s", CultureInfo.InvariantCulture);
			Encryption crypt = new Encryption(EncryptionType.Rijndael);
			// GetDate must use the same key and IV to read the token back.
			return crypt.EncryptText(session, "SESSION_KEY_PLACEHOLDER", "SESSION_IV_PLACEHOLDER");
		}

		private DateTime GetDate(string userName, string sessionID)
		{
			Encryption crypt = new Encryption(EncryptionType.Rijndael);
			string sessionText = crypt.DecryptText(sessionID, "SESSION_KEY_PLACEHOLDER", "SESSION_IV_PLACEHOLDER");
			string[] parts = sessionText.Split('|');
			// The first part must be the exact user name, and the second is parsed as the expiry.
			if (parts.Length == 0 || parts[0] != userName)
				return DateTime.MinValue;
			return DateTime.Parse(parts[1]);
		}
	}
}
