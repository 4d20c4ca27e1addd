using System.Collections.Generic;

namespace TALDAREN.Controllers.Reports.DTO
{
    /// <summary>
    /// User
    /// </summary>
    public class User
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public User() { }

        /// <summary>
        /// GeneralRoles
        /// </summary>
        public List<Role> GeneralRoles { get; } = new List<Role>();
        /// <summary>
        /// Projects
        /// </summary>
        public List<VisibleProject> Projects { get; } = new List<VisibleProject>();

        /// <summary>
        /// Email
        /// </summary>
        public string Email { get; set; }
        /// <summary>
        /// Employee
        /// </summary>
        public string Employee { get; set; }
        /// <summary>
        /// FullName
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// UserName
        /// </summary>
        public string UserName { get; set; }
    }

    /// <summary>
    /// Role
    /// </summary>
    public class Role
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public Role() { }

        /// <summary>
        /// Rights
        /// </summary>
        public List<Right> Rights { get; } = new List<Right>();

        /// <summary>
        /// Description
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// IsAdmin
        /// </summary>
        public bool IsAdmin { get; set; }
        /// <summary>
        /// Name
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Region
        /// </summary>
        public string Region { get; set; }
    }

    /// <summary>
    /// Right
    /// </summary>
    public class Right
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public Right() { }

        /// <summary>
        /// Description
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// Module
        /// </summary>
        public string Module { get; set; }
        /// <summary>
        /// Name
        /// </summary>
        public string Name { get; set; }
    }

    /// <summary>
    /// VisibleProject
    /// </summary>
    public class VisibleProject
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public VisibleProject() { }

        /// <summary>
        /// Roles
        /// </summary>
        public List<Role> Roles { get; } = new List<Role>();

        /// <summary>
        /// Name
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// CostAccount
        /// </summary>
        public string CostAccount { get; set; }
    }

    /// <summary>
    /// Settings
    /// </summary>
    public class Settings
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public Settings() { }

        /// <summary>
        /// Company
        /// </summary>
        public string CompanyName { get; set; }
        /// <summary>
        /// Version
        /// </summary>
        public string Version { get; set; }
        /// <summary>
        /// Logo
        /// </summary>
        public byte[] Logo { get; set; }
    }
}
