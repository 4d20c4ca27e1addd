/*
 * One shared, lazily created record of the signed-in user's name, project, employee, language,
 * region IDs and admin flag, filled by code in its own assembly through the internal setters.
 */
using System;
using System.Collections.Generic;

namespace TALDAREN.Controllers
{
	public class UserSession
	{
		private UserSession()
		{
			Regions = new List<int>();
			IsAdmin = false;
		}

		/// <summary>
		/// Lazy builds the single instance on first access, thread-safe by default.
		/// </summary>
		private static readonly Lazy<UserSession> instanceHolder = new Lazy<UserSession>(() => new UserSession());
		public static UserSession Instance => instanceHolder.Value;

		public string CurrentProject { get; internal set; }
		public int? CurrentProjectID { get; internal set; }
		public List<int> Regions { get; internal set; }
		public string Employee { get; internal set; }
		public int? EmployeeID { get; internal set; }
		public string UserName { get; internal set; }
		public string Language { get; internal set; }
		public bool IsAdmin { get; internal set; }
	}
}
