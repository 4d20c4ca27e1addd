/*
 * Reads and changes user accounts and what they may reach: users, roles, the projects each user
 * can see, special rights and their modules, login history, regions and application settings.
 * Roles, special rights and modules are split by the IsProjectBased flag. General roles hang
 * directly on the user. Project roles hang on a VisibleProject row that ties one user to one
 * project. The per-user lists of rights and modules are built in memory by walking the user's
 * roles and their Rights collections and dropping duplicates. Add methods register new entities in
 * the shared context and return them for the caller to fill in.
 */
using TALDAREN.Model;
using System.Collections.Generic;
using System.Linq;

namespace TALDAREN.Controllers.Users
{
    public class UsersController : GeneralController
    {
        public UsersController(Configuration.ConnectionManager connectionManager, string userName)
            : base(connectionManager, userName) { }

        public UsersController(string userName)
            : base(userName) { }

    #region Rights

        public bool CanEdit()
        {
            return HasRight(Rights.Edit_User);
        }

        public bool CanEditRoles()
        {
            return HasRight(Rights.Edit_Roles);
        }

        public bool CanPrint()
        {
            return HasRight(Rights.Print_Users);
        }

    #endregion

    #region Get

        public List<User> GetUsers()
        {
            // Users are sorted by full name for display.
            var query = from i in context.Users
                        orderby i.FullName
                        select i;
            
            return Executor.GetList(query);
        }

        public User GetUser(string userName)
        {
            // User names match case-insensitively because both sides are lowered. A null userName
            // throws a NullReferenceException here.
            userName = userName.ToLower();
            var query = from i in context.Users
                        where i.UserName.ToLower() == userName
                        select i;
            
            return Executor.GetFirstOrDefault(query);
        }

        public User GetUser(int id)
        {
            var query = from i in context.Users
                        where i.ID == id
                        select i;
            
            return Executor.GetFirstOrDefault(query);
        }
        
        public void ResetPassword(string userName)
        {
            // An unknown user name is ignored. For a known user, only the tracked entity's hash is
            // cleared.
            User item = GetUser(userName);
            if (item == null)
                return;

            item.PasswordHash = null;
        }
        
    #endregion

    #region Create

        public User AddUser()
        {
            var item = new User();
            context.Users.Add(item);
            return item;
        }

    #endregion

    #region Update

        public void DeleteUser(User item)
        {
            // Visible-project rows are deleted before the user. ToList takes a copy, so the loop
            // stays valid even if deleting removes entries from item.VisibleProjects.
            foreach (var visibleProject in item.VisibleProjects.ToList())
                DeleteItem(visibleProject, context.VisibleProjects);

            DeleteItem(item, context.Users);
        }

        public void RefreshUser(User item)
        {
            RefreshItem(item, context.Users);
        }

    #endregion

    #region Roles

        public List<Role> GetGeneralRoles()
        {
            var query = from i in context.Roles
                        where i.IsProjectBased == false
                        orderby i.Name
                        select i;
            
            return Executor.GetList(query);
        }

        public List<Role> GetProjectRoles()
        {
            var query = from i in context.Roles
                        where i.IsProjectBased == true
                        orderby i.Name
                        select i;
            
            return Executor.GetList(query);
        }

        public  Role AddGeneralRole()
        {
            // The flag set here decides which of the role lists, general or project, the role
            // shows up in.
            var item = new Role { IsProjectBased = false };
            context.Roles.Add(item);
            return item;
        }

        public Role AddProjectRole()
        {
            var item = new Role { IsProjectBased = true };
            context.Roles.Add(item);
            return item;
        }

        public void DeleteRole(Role item)
        {
            DeleteItem(item, context.Roles);
        }

        //users and roles

        public List<Role> GetGeneralRoles(int userID)
        {
            var query = from x in context.Roles
                        where x.Users.Any(y => y.ID == userID)
                            && x.IsProjectBased == false
                        select x;

            return Executor.GetList(query);
        }

        public List<Role> GetProjectRoles(int userID)
        {
            var query = from x in context.Roles
                        where x.Users.Any(y => y.ID == userID)
                            && x.IsProjectBased == true
                        select x;

            return Executor.GetList(query);
        }

        public List<Role> GetProjectRoles(int userID, int projectID)
        {
            // Project roles are found through VisibleProject rows. A role counts when one of its
            // project links matches both this user and this project.
            var query = from x in context.Roles
                        where x.Projects.Any(y => y.ProjectID == projectID && y.UserID == userID)
                        select x;

            return Executor.GetList(query);
        }

        public void AddGeneralRoleToUser(User user, Role role)
        {
            // The Contains check makes adding idempotent: adding the same role twice leaves one
            // link.
            if (!user.GeneralRoles.Contains(role))
                user.GeneralRoles.Add(role);
        }

        public void RemoveGeneralRoleFromUser(User user, Role role)
        {
            if (user.GeneralRoles.Contains(role))
                user.GeneralRoles.Remove(role);
        }

        public void AddRoleToProject(VisibleProject project, Role role)
        {
            // Same idempotent guard for roles on a user's project link.
            if (!project.Roles.Contains(role))
                project.Roles.Add(role);
        }

        public void RemoveRoleFromProject(VisibleProject project, Role role)
        {
            if (project.Roles.Contains(role))
                project.Roles.Remove(role);
        }

        //users and projects

        public List<VisibleProject> GetVisibleProjects(User user)
        {
            var query = from x in context.VisibleProjects
                        where x.User.ID == user.ID
                        select x;

            return Executor.GetList(query);
        }

        public VisibleProject AddProjectToUser(User user, Project project)
        {
            // There is no duplicate check, so calling this twice for the same pair adds two rows.
            // RemoveProjectFromUser removes them together.
            var item = new VisibleProject { Project = project, User = user };
            context.VisibleProjects.Add(item);
            return item;
        }

        public void RemoveProjectFromUser(User user, Project project)
        {
            var query = from x in context.VisibleProjects
                        where x.ProjectID == project.ID
                            && x.User.ID == user.ID
                        select x;

            var items = Executor.GetList(query);

            // Every matching row is deleted, so duplicates go too. When nothing matches, nothing
            // changes.
            for (int i = 0; i < items.Count; i++)
                DeleteItem(items[i], context.VisibleProjects);
        }

        //special rights
        public List<SpecialRight> GetGeneralSpecialRights()
        {
            var query = from i in context.SpecialRights
                        where i.Module.IsProjectBased == false
                        orderby i.Name
                        select i;

            return Executor.GetList(query);
        }
        public List<SpecialRight> GetProjectSpecialRights()
        {
            var query = from i in context.SpecialRights
                        where i.Module.IsProjectBased == true
                        orderby i.Name
                        select i;

            return Executor.GetList(query);
        }
        public List<SpecialRight> GetSpecialRights(Role role)
        {
            var query = from x in context.SpecialRights
                        where x.Roles.Any(y => y.ID == role.ID)
                        select x;

            return Executor.GetList(query);
        }
        public List<SpecialRight> GetSpecialRights()
        {
            var query = from x in context.SpecialRights
                        select x;

            return Executor.GetList(query);
        }
        public List<SpecialRight> GetGeneralSpecialRights(int userID)
        {
            // Builds the union of the rights of all the user's general roles, in first-seen order,
            // skipping nulls. For example, roles A{R1,R2} and B{R2,R3} give R1, R2, R3.
            var list = new List<SpecialRight>();

            var roles = GetGeneralRoles(userID);
            foreach (var role in roles)
                foreach (var r in role.Rights)
                    if (r != null && !list.Contains(r))
                        list.Add(r);

            return list;
        }
        public List<SpecialRight> GetProjectSpecialRights(int userID, int projectID)
        {
            // Builds the same union over the roles the user holds in one project.
            var list = new List<SpecialRight>();

            var roles = GetProjectRoles(userID, projectID);
            foreach (var role in roles)
                foreach (var r in role.Rights)
                    if (!list.Contains(r))
                        list.Add(r);

            return list;
        }

        public void AddSpecialRightToRole(Role role, SpecialRight right)
        {
            // The result is discarded. The call only runs the query against the context before
            // role.Rights is checked.
            GetSpecialRights(role);
            if (!role.Rights.Contains(right))
                role.Rights.Add(right);
        }

        public void RemoveSpecialRightFromRole(Role role, SpecialRight right)
        {
            if (role.Rights.Contains(right))
                role.Rights.Remove(right);
        }

        //modules
        public List<Module> GetGeneralModules()
        {
            var query = from x in context.Modules.OrderBy(x => x.Name)
                        where x.IsProjectBased == false
                        select x;

            return Executor.GetList(query);
        }
        public List<Module> GetProjectModules()
        {
            var query = from x in context.Modules.OrderBy(x => x.Name)
                        where x.IsProjectBased == true
                        select x;

            return Executor.GetList(query);
        }
        public Module GetModule(ModuleType type)
        {
            // Both the enum name and the module Name are lowered, so a module whose Name differs
            // only in letter case still matches.
            var text = type.ToString().ToLower();
            var query = from x in context.Modules
                        where x.Name.ToLower() == text
                        select x;

            return Executor.GetFirstOrDefault(query);
        }
        public List<Module> GetGeneralModules(int userID)
        {
            // Collects each distinct module referenced by the rights of the user's general roles.
            // Rights with no module add nothing.
            var list = new List<Module>();

            var roles = GetGeneralRoles(userID);
            foreach (var role in roles)
                foreach (var r in role.Rights)
                {
                    if (r.Module != null)
                        if (!list.Contains(r.Module))
                            list.Add(r.Module);
                }

            return list;
        }
        public List<Module> GetProjectModules(int userID, int projectID)
        {
            // Collects the modules behind the rights of the user's roles in one project, each
            // module once.
            var list = new List<Module>();

            var roles = GetProjectRoles(userID, projectID);
            foreach (var role in roles)
                foreach (var r in role.Rights)
                    if (!list.Contains(r.Module))
                        list.Add(r.Module);
            
            return list;
        }


    #endregion

    #region Logins

        public List<Login> GetLogins(User user, int? max)
        {
            IQueryable<Login> list = from x in context.Logins
                       orderby x.LoginDate descending
                       select x;

            // Logins are matched by user name text, not by key. A null user returns logins for all
            // users.
            if (user != null)
                list = list.Where(x => x.User == user.UserName);

            // Without max, only logins from the current calendar year and the two before it are
            // kept: in year Y, Year > Y - 3 keeps Y-2, Y-1 and Y. With max, the newest max rows
            // are taken with no date limit.
            if (max == null)
                list = list.Where(i => i.LoginDate.Value.Year > System.DateTime.Today.Year - 3);
            else
                list = list.Take(max.Value);

            return Executor.GetList(list);
        }

    #endregion

    #region Locations

        public List<Region> GetRegions()
        {
            var query = from x in context.Regions
                        orderby x.Order
                        select x;

            return Executor.GetList(query);
        }

    #endregion

    #region Application

        public ApplicationSetting GetSettings()
        {
            // Reads the first settings row directly rather than through Executor. Returns null
            // when the table is empty.
            return context.ApplicationSettings.FirstOrDefault();
        }

    #endregion
    }
}
