using System;
using System.Collections.Generic;
using System.Linq;
using BELVOVEX.Tools.General;
using TALDAREN.Controllers;
using TALDAREN.Model;
using Xunit;

namespace TALDAREN.Tests.TALDARENControllers.Modules
{
    /// <summary>
    /// The projects, acquisition, time and to-do tests share one database (CoreDatabase) in which the user admin is
    /// the seeded employee Administrator.
    /// </summary>
    [CollectionDefinition("Modules")]
    public class ModulesCollection : ICollectionFixture<CoreDatabase>
    {
    }

    public static class Modules
    {
        /// <summary>The ID of the admin's employee, seeded with the user.</summary>
        public static int AdminEmployee(CoreDatabase db)
        {
            using (var context = db.NewContext())
                return context.Users.Single(x => x.UserName == TALDARENInitializer.AdminUserName).EmployeeID.Value;
        }

        public static int AddProject(CoreDatabase db, string name)
        {
            using (var context = db.NewContext())
            {
                var project = context.Projects.Add(new Project { Name = name });
                context.SaveChanges();
                return project.ID;
            }
        }

        /// <summary>Saves the controller's changes and fails with the errors it reported.</summary>
        public static void Save(IDBControllerBase controller)
        {
            var errors = new List<string>();
            EventHandler<ErrorEventArgs> handler = (s, e) => errors.Add(e.ErrorException.ToString());
            controller.DataError += handler;
            bool saved = controller.SaveChanges();
            controller.DataError -= handler;
            Assert.True(saved, string.Join(Environment.NewLine, errors));
        }
    }
}
