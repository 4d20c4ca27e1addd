using System.Collections.Generic;
using System.Threading.Tasks;
using TALDAREN.Model;

namespace TALDAREN.Controllers
{
    public interface IGeneralController : IDBControllerBase
    {
        /// <summary>
        /// Gets the employees.
        /// </summary>
        /// <returns></returns>
        List<Employee> GetEmployees();

        /// <summary>
        /// Gets the employees by project.
        /// </summary>
        /// <param name="projectID">The project ID.</param>
        /// <returns></returns>
        List<Employee> GetEmployees(int projectID);

        /// <summary>
        /// Gets the employee.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        Employee GetEmployee(int id);

        /// <summary>
        /// Gets the employee of this copy.
        /// </summary>
        /// <returns></returns>
        Employee GetEmployee();

        /// <summary>
        /// Gets the projects.
        /// </summary>
        /// <returns></returns>
        List<Project> GetProjects();

        /// <summary>
        /// Gets the projects async.
        /// </summary>
        /// <returns></returns>
        Task<List<Project>> GetProjectsAsync();

        /// <summary>
        /// Gets the projects.
        /// </summary>
        /// <param name="showArchive">if set to <c>true</c> [show archive].</param>
        /// <returns></returns>
        List<Project> GetProjects(bool showArchive);

        /// <summary>
        /// Gets the project.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        Project GetProject(int id);

        /// <summary>
        /// Gets the companies.
        /// </summary>
        /// <returns></returns>
        List<Company> GetCompanies();

        /// <summary>
        /// Gets the companies by project.
        /// </summary>
        /// <param name="projectID">The project identifier.</param>
        /// <returns></returns>
        List<Company> GetCompanies(int projectID);


        /// <summary>
        /// Gets the company.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        Company GetCompany(int id);

        /// <summary>
        /// Determines whether this instance can use file server.
        /// </summary>
        /// <returns></returns>
        bool CanUseFileServer();

        /// <summary>
        /// Determines whether this instance can use SMTP server.
        /// </summary>
        /// <returns></returns>
        bool CanUseSMTPServer();

        /// <summary>
        /// Determine whether a user has a right.
        /// </summary>
        /// <param name="right">The right.</param>
        /// <returns></returns>
        bool HasRight(Rights right);

        /// <summary>
        /// Refreshes the project.
        /// </summary>
        /// <param name="item">The item.</param>
        void RefreshProject(Project item);
    }
}
