using System;
using System.Collections.Generic;
using System.Linq;

using TALDAREN.Controllers.Configuration;
using TALDAREN.Model;

namespace TALDAREN.Controllers.General;

public class ApplicationSettingsController : TALDARENController
{
    #region Constructors
    /// <summary>
    /// Constructor
    /// </summary>
    public ApplicationSettingsController()
    {
    }

    /// <summary>
    /// Constructor
    /// </summary>
    public ApplicationSettingsController(ConnectionManager connectionManager) : base(connectionManager)
    {
    }
    #endregion Constructors

    #region Methods

    /// <summary>
    /// Get the application settings
    /// </summary>
    /// <returns>application settings</returns>
    public ApplicationSetting GetApplicationSettings()
    {
        var items = context.ApplicationSettings.Select(i => i);
        return Executor.GetFirstOrDefault(items);
    }

    /// <summary>
    /// Update the version number.
    /// </summary>
    /// <param name="programVersion">Version string, e.g. 1.6.1</param>
    public void UpdateVersionNumber(string programVersion)
    {
        var appSetting = GetApplicationSettings();
        appSetting.Version = programVersion;
    }

    /// <summary>
    /// Gets the standard logo data.
    /// </summary>
    /// <returns>The standard logo.</returns>
    public byte[] GetStandardLogo()
    {
        var items = context.Logos.Where(i => i.IsStandard == true);
        var logo = Executor.GetFirstOrDefault(items);
        //return standard logo
        return logo?.Data;

    }

    /// <summary>
    /// Gets the visible projects of an user.
    /// </summary>
    /// <param name="userName">User</param>
    /// <returns>Project list</returns>
    public List<Project> GetVisibleProjects(string userName)
    {
        //get user
        userName = userName.ToLower();
        var userQuery = context.Users.Where(i => i.UserName.ToLower() == userName);
        var user = Executor.GetFirstOrDefault(userQuery);
        if (user is null)
        {
            return null;
        }

        //check if user is admin => all projects visible
        if (user.GeneralRoles.Any(x => x.IsAdmin))
        {
            var projectsQuery = context.Projects.Select(x => x);
            return Executor.GetList(projectsQuery);
        }

        //get projects
        var visibleProjectsQuery = context.VisibleProjects.Where(x => x.User.ID == user.ID).Select(x => x.Project);
        return Executor.GetList(visibleProjectsQuery);
    }

    /// <summary>
    /// Gets the number of users online
    /// </summary>
    /// <returns>number of users online</returns>
    public int GetUsersOnline()
    {
        return context.Users.Count(x => x.Online == true);
    }

    #endregion Methods
}
