using System;
using System.Collections.Generic;
using System.Linq;
using TALDAREN.Controllers;
using TALDAREN.Model;
using TALDAREN.Tests.TALDARENControllers;
using Xunit;

namespace TALDAREN.Tests.DailyReports
{
    /// <summary>
    /// A construction site for the module tests, in the Core database: a new project with a company and the user
    /// "site" (employee Sam Site of Site Builders), whose general role holds every right but the client ones.
    /// </summary>
    internal sealed class Site
    {
        public const string UserName = "site";

        public Site(CoreDatabase db, string projectName)
        {
            using (var context = db.NewContext())
            {
                if (!context.Users.Any(x => x.UserName == UserName))
                {
                    var clientRights = new[] { Rights.DailyReportsEditAsClient, Rights.DeficienciesEditAsClient, Rights.ClientCanEditPhotos }
                        .Select(x => x.ToString()).ToList();
                    var role = context.Roles.Add(new Role { Name = "Site" });
                    foreach (var right in context.SpecialRights.Where(x => !clientRights.Contains(x.Name)).ToList())
                        role.Rights.Add(right);
                    var builder = context.Companies.Add(new Company { Name = "Site Builders" });
                    var user = context.Users.Add(new User
                    {
                        UserName = UserName,
                        FullName = "Sam Site",
                        Employee = new Employee { FirstName = "Sam", LastName = "Site", Company = builder },
                    });
                    user.GeneralRoles.Add(role);
                }
                var project = context.Projects.Add(new Project { Name = projectName });
                var company = context.Companies.Add(new Company { Name = projectName + " Ltd." });
                context.SaveChanges();
                ProjectID = project.ID;
                CompanyID = company.ID;
                EmployeeID = context.Users.Single(x => x.UserName == UserName).EmployeeID.Value;
            }
        }

        public int ProjectID { get; }
        public int CompanyID { get; }
        public int EmployeeID { get; }

        /// <summary>Collects the controller's data errors, to be checked empty.</summary>
        public static List<string> Errors(IDBControllerBase controller)
        {
            var errors = new List<string>();
            controller.DataError += (s, e) => errors.Add(e.ErrorException.ToString());
            return errors;
        }
    }
}
