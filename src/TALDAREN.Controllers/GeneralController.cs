/*
 * Loads the signed-in user once, with roles, own project, shared projects and employee, and
 * answers queries for that user through the shared context. Project lists depend on rights. A
 * ModuleProject right opens every live project. Without it, projects come from roles holding
 * VisibilityCountry for a region, plus projects shared with the user, merged without duplicates
 * and sorted. Company and employee lookups skip deleted rows, and the refresh methods reload a
 * project and its collections.
 */
using TALDAREN.Model;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;

namespace TALDAREN.Controllers
{
	public class GeneralController : TALDARENController, IGeneralController
	{

		public GeneralController(string userName) : this(null, userName)
		{
		}

		/// <summary>
		/// Throws ApplicationException when no user has this name, so every later method can rely
		/// on User being set.
		/// </summary>
		public GeneralController(Configuration.ConnectionManager connectionManager, string userName) : base(connectionManager)
		{
			UserName = userName;
			if (User == null)
			{
				var user = context.Users
					.Include(x => x.GeneralRoles).Include(x => x.Project).Include(x => x.VisibleProjects).Include(x => x.Employee)
					.Where(x => x.UserName == UserName);
				User = Executor.GetFirstOrDefault(user);
				if (User == null)
					throw new ApplicationException("User not found");
			}
		}

		public User User { get; }


		public string UserName { get; }


		/// <summary>
		/// Matches the enum's name against right names on all the user's roles, ignoring any role
		/// region; true as soon as one role grants it.
		/// </summary>
		public virtual bool HasRight(Rights right)
		{
			if (User == null)
				return false;

			var _right = right.ToString();
			return User.GeneralRoles.Any(x => x.Rights.Any(y => y.Name == _right));
		}


		public List<Project> GetProjects()
		{
			return GetProjects(false);
		}


		/// <summary>
		/// Selects the same projects as GetProjects(false), but each query runs asynchronously.
		/// </summary>
		public async Task<List<Project>> GetProjectsAsync()
		{
			List<Project> projects = new List<Project>();
			if (User != null)
			{
				if (HasRight(Rights.ModuleProject))
				{
					// Holders of ModuleProject see every project that is neither deleted nor
					// archived, whatever their region.
					projects = await context.Projects
					.Include(x => x.Country).Include(x => x.Currencies).Include(x => x.Region).Include(x => x.Modifications).Include(x => x.Contract)
					.Where(x => x.Deleted == false && x.InArchive == false).ToListAsync();
				}
				else
				{
					var right = Rights.VisibilityCountry.ToString();
					foreach (var role in User.GeneralRoles)
					{
						// A role without a region is skipped, so its VisibilityCountry right opens
						// no projects here.
						if (role.RegionID == null)
							continue;

						if (role.Rights.Any(x => x.Name == right))
						{
							var regionProjects = await context.Projects
								.Include(x => x.Country).Include(x => x.Currencies).Include(x => x.Region).Include(x => x.Modifications).Include(x => x.Contract)
								.Where(x => x.Deleted == false && x.InArchive == false && x.RegionID != null && x.RegionID.Value == role.RegionID).ToListAsync();

							foreach (var p in regionProjects)
							{
								// A project can match the regions of several roles; this check
								// keeps only one copy.
								if (!projects.Contains(p))
									projects.Add(p);
							}
						}
					}
					// The query loads every shared project, so deleted and archived ones are
					// dropped in memory below.
					var visible = await context.VisibleProjects.Where(x => x.User.ID == User.ID).Select(x => x.Project).ToListAsync();
					foreach (var p in visible)
					{
						if (!p.Deleted && !p.InArchive && !projects.Contains(p))
							projects.Add(p);
					}
				}
			}
			// Sorting uses Project's own comparison, so both list sources end up in one order.
			projects.Sort();
			return projects;
		}


		/// <summary>
		/// showArchive selects one set, not both: true returns only archived projects, false only
		/// active ones.
		/// </summary>
		public List<Project> GetProjects(bool showArchive)
		{
			List<Project> ret = new List<Project>();
			if (User != null)
			{
				if (HasRight(Rights.ModuleProject))
				{
					var projects = context.Projects
						.Include(x => x.Country).Include(x => x.Currencies).Include(x => x.Region).Include(x => x.Modifications).Include(x => x.Contract)
						.Where(x => x.Deleted == false && x.InArchive == showArchive);
					ret = Executor.GetList(projects);
				}
				else
				{
					var right = Rights.VisibilityCountry.ToString();
					foreach (var role in User.GeneralRoles)
					{
						if (role.RegionID == null)
							continue;

						if (role.Rights.Any(x => x.Name == right))
						{
							var projs = context.Projects
								.Include(x => x.Country).Include(x => x.Currencies).Include(x => x.Region).Include(x => x.Modifications).Include(x => x.Contract)
								.Where(x => x.Deleted == false && x.InArchive == showArchive && x.RegionID != null && x.RegionID.Value == role.RegionID);
							var regionProjects = Executor.GetList(projs);
							foreach (var project in regionProjects)
							{
								if (!ret.Contains(project))
									ret.Add(project);
							}
						}
					}
					var visible = context.VisibleProjects.Where(x => x.User.ID == User.ID).Select(x => x.Project);
					var projects = Executor.GetList(visible);
					foreach (var p in projects)
					{
						// Shared projects pass the same deleted and archive tests, applied after
						// loading.
						if (!p.Deleted && p.InArchive == showArchive && !ret.Contains(p))
							ret.Add(p);
					}
				}
			}
			ret.Sort();
			return ret;
		}


		/// <summary>
		/// Returns null when the id does not exist or the project is deleted.
		/// </summary>
		public Project GetProject(int id)
		{
			var project = context.Projects
				.Include(x => x.Country).Include(x => x.Currencies).Include(x => x.Region).Include(x => x.Modifications).Include(x => x.Contract)
				.Where(x => x.ID == id && x.Deleted == false);
			return Executor.GetFirstOrDefault(project);
		}


		/// <summary>
		/// Reloads the project's own fields first, then each child collection in turn.
		/// </summary>
		public void RefreshProject(Project item)
		{
			RefreshProjectMainInfo(item);
			context.ReloadCollection(item, x => x.Warranty);
			context.ReloadCollection(item, x => x.ContractingPointsOfContact);
			context.ReloadCollection(item, x => x.TechnicalPointsOfContact);
			context.ReloadCollection(item, x => x.Currencies);
			context.ReloadCollection(item, x => x.Modifications);
			context.ReloadCollection(item, x => x.ProjectCompanies);
			context.ReloadCollection(item, x => x.ProjectEmployees);
			context.ReloadCollection(item, x => x.WBSItems);
		}

		public void RefreshProjectMainInfo(Project item)
		{
			RefreshItem(item, context.Projects);
		}


		public List<Company> GetCompanies()
		{
			var companies = context.Companies.Where(x => x.Deleted == false);
			return Executor.GetList(companies);
		}

		public List<Company> GetCompanies(int projectID)
		{
			// Only active links to non-deleted companies count; a company linked twice appears
			// once, and the list is ordered by name.
			var companies = context.ProjectCompanies.Where(x => x.ProjectID == projectID && x.Inactive == false && x.Company != null && x.Company.Deleted == false).Select(x => x.Company);
			return Executor.GetList(companies).Distinct().OrderBy(x => x.Name).ToList();
		}


		public Company GetCompany(int id)
		{
			var company = context.Companies.Where(x => x.ID == id && x.Deleted == false);
			return Executor.GetFirstOrDefault(company);
		}


		public List<Employee> GetEmployees()
		{
			var employees = context.Employees.Where(x => x.Deleted == false);
			return Executor.GetList(employees);
		}

		public List<Employee> GetEmployees(int projectID)
		{
			// Uses the same filter as for companies, with duplicates removed but no ordering.
			var employees = context.ProjectEmployees.Where(x => x.ProjectID == projectID && x.Inactive == false && x.Employee != null && x.Employee.Deleted == false).Select(x => x.Employee);
			return new List<Employee>(Executor.GetList(employees).Distinct());
		}


		public Employee GetEmployee(int id)
		{
			var employee = context.Employees.Where(x => x.ID == id && x.Deleted == false);
			return Executor.GetFirstOrDefault(employee);
		}

		/// <summary>
		/// Returns the employee loaded with the user in the constructor, without a new query; null
		/// if the user has none.
		/// </summary>
		public Employee GetEmployee()
		{
			return User.Employee;
		}

	}
}
