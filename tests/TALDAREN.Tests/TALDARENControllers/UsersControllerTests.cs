/*
 * Checks UsersController's user, role and right administration. The administrator builds a user
 * with a general role holding a print right and a project role holding a daily-report edit right
 * on one of two projects. The derived rights, modules and visible projects are then read back. A
 * second controller, working as that new user, checks which projects it can see and removes the
 * links. A separate test checks that a save the database refuses returns false and raises
 * DataError.
 */
using System;
using System.Linq;
using TALDAREN.Controllers;
using TALDAREN.Controllers.Users;
using TALDAREN.Model;
using Xunit;

namespace TALDAREN.Tests.TALDARENControllers
{
    [Collection("Core")]
    public class UsersControllerTests
    {
        private readonly CoreDatabase db;

        public UsersControllerTests(CoreDatabase db) => this.db = db;

        [Fact]
        public void UsersRolesRightsVisibleProjectsAndModules()
        {
            int shared, hidden;
            using (var context = db.NewContext())
            {
                // Only the first project is shared with the new user, and the second serves as the
                // project that must stay invisible.
                var a = context.Projects.Add(new Project { Name = "Bridge" });
                var b = context.Projects.Add(new Project { Name = "Airport" });
                context.SaveChanges();
                shared = a.ID;
                hidden = b.ID;
            }

            int userID;
            using (var admin = new UsersController(db.Manager, "admin"))
            {
                Assert.True(admin.CanEdit() && admin.CanEditRoles() && admin.CanPrint());
                // Both lists are sorted, so the special rights must match the Rights enum names
                // one for one, whatever their order.
                Assert.Equal(Enum.GetNames(typeof(Rights)).OrderBy(x => x), admin.GetSpecialRights().Select(x => x.Name).OrderBy(x => x));
                // Each ModuleType value has a module row of the same name.
                Assert.All(Enum.GetValues(typeof(ModuleType)).Cast<ModuleType>(), x => Assert.Equal(x.ToString(), admin.GetModule(x).Name));
                Assert.DoesNotContain(admin.GetGeneralModules(), x => x.IsProjectBased);

                var user = admin.AddUser();
                user.UserName = "bert";
                user.FullName = "Bert B.";
                var general = admin.AddGeneralRole();
                general.Name = "Address book";
                // Rights are looked up by their enum name, since the rows are named after the
                // Rights values.
                var print = admin.GetGeneralSpecialRights().Single(x => x.Name == Rights.PrintAddress.ToString());
                admin.AddSpecialRightToRole(general, print);
                admin.AddGeneralRoleToUser(user, general);

                var projectRole = admin.AddProjectRole();
                projectRole.Name = "Site manager";
                var edit = admin.GetProjectSpecialRights().Single(x => x.Name == Rights.DailyReportsEdit.ToString());
                admin.AddSpecialRightToRole(projectRole, edit);
                // AddProjectToUser returns the visibility link, and the project role is attached
                // to that link, not to the user.
                var visible = admin.AddProjectToUser(user, admin.GetProject(shared));
                admin.AddRoleToProject(visible, projectRole);
                Assert.True(admin.SaveChanges());
                userID = user.ID;

                Assert.Contains(admin.GetUsers(), x => x.UserName == "bert");
                Assert.Equal(new[] { "Address book" }, admin.GetGeneralRoles(userID).Select(x => x.Name));
                Assert.Equal(new[] { print }, admin.GetGeneralSpecialRights(userID));
                // The test expects the print right on the general role to make the AddressBook
                // module the user's only general module.
                Assert.Equal(new[] { ModuleType.AddressBook.ToString() }, admin.GetGeneralModules(userID).Select(x => x.Name));
                Assert.Equal(new[] { shared }, admin.GetVisibleProjects(user).Select(x => x.ProjectID));
                Assert.Equal(new[] { edit }, admin.GetProjectSpecialRights(userID, shared));
                // Likewise, the daily-report edit right gives DailyReports as the only module on
                // the shared project.
                Assert.Equal(new[] { ModuleType.DailyReports.ToString() }, admin.GetProjectModules(userID, shared).Select(x => x.Name));
                Assert.Empty(admin.GetProjectRoles(userID, hidden));

                // The administrator (ModuleProject) sees every live project, sorted by name.
                var names = admin.GetProjects().Select(x => x.Name).ToList();
                // The names are compared by index, because the shared database may hold other
                // projects. "Airport" must still come before "Bridge".
                Assert.True(names.IndexOf("Airport") < names.IndexOf("Bridge"));
            }

            using (var bert = new UsersController(db.Manager, "bert"))
            {
                Assert.True(bert.HasRight(Rights.PrintAddress));
                // The user holds the print right but not the right to edit users.
                Assert.False(bert.CanEdit());
                // Without ModuleProject only the projects shared with the user are visible.
                Assert.Equal(new[] { shared }, bert.GetProjects().Select(x => x.ID));

                var user = bert.GetUser(userID);
                // The removals below still save, so these calls are not gated by CanEdit.
                bert.RemoveProjectFromUser(user, bert.GetProject(shared));
                bert.RemoveGeneralRoleFromUser(user, user.GeneralRoles.Single());
                Assert.True(bert.SaveChanges());
                Assert.Empty(bert.GetVisibleProjects(user));
                Assert.Empty(bert.GetGeneralRoles(userID));
            }
        }

        [Fact]
        public void A_save_the_database_refuses_reports_failure_and_the_error()
        {
            using (var users = new UsersController(db.Manager, TALDARENInitializer.AdminUserName))
            {
                Exception error = null;
                users.DataError += (sender, e) => error = e.ErrorException;
                // The admin's ProjectID is set to a value that no seeded project uses, so the
                // database must refuse the save.
                users.GetUser(TALDARENInitializer.AdminUserName).ProjectID = int.MaxValue;

                // A refused save returns false instead of throwing, and the exception arrives
                // through DataError.
                Assert.False(users.SaveChanges());
                Assert.NotNull(error);
            }
        }
    }
}
