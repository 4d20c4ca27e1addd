/*
 * Users, roles, special rights, modules, visible projects and logins.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;

namespace TALDAREN.Model
{
    public partial class TALDARENContext
    {
        /// <summary>
        /// Each DbSet exposes one entity type of this file as a queryable, change-tracked table of
        /// the context; they are virtual, so a class derived from the context can override them.
        /// </summary>
        public virtual DbSet<User> Users { get; set; }
        public virtual DbSet<Role> Roles { get; set; }
        public virtual DbSet<SpecialRight> SpecialRights { get; set; }
        public virtual DbSet<Module> Modules { get; set; }
        public virtual DbSet<VisibleProject> VisibleProjects { get; set; }
        public virtual DbSet<Login> Logins { get; set; }
    }

    public partial class User
    {
        /// <summary>
        /// By EF6 convention a property named ID is the entity's key, and an int key is generated
        /// by the database on insert.
        /// </summary>
        public int ID { get; set; }
        public string UserName { get; set; }
        public string FullName { get; set; }
        public string Email { get; set; }
        /// <summary>The signature of the user's e-mails.</summary>
        public string Signature { get; set; }
        public string PasswordHash { get; set; }
        /// <summary>Encrypted session token (user name and expiry).</summary>
        public string Session { get; set; }
        public bool Online { get; set; }
        /// <summary>Licences taken, as LicenseHelper.ModuleFlag bits.</summary>
        public int Modules { get; set; }
        /// <summary>The current project.</summary>
        public int? ProjectID { get; set; }
        /// <summary>
        /// Navigation for the nullable ProjectID above, paired with it by the EF6 naming
        /// convention, so the current project is optional and is null whenever ProjectID is null.
        /// </summary>
        public virtual Project Project { get; set; }
        /// <summary>
        /// Nullable as well, so a user need not be linked to an employee; Employee is the matching
        /// navigation.
        /// </summary>
        public int? EmployeeID { get; set; }
        public virtual Employee Employee { get; set; }
        /// <summary>
        /// Both collections start as empty HashSets, so a new, unsaved user can take roles and
        /// projects at once without a null check, and adding an item already in the set changes
        /// nothing.
        /// </summary>
        public virtual ICollection<Role> GeneralRoles { get; set; } = new HashSet<Role>();
        public virtual ICollection<VisibleProject> VisibleProjects { get; set; } = new HashSet<VisibleProject>();

        /// <summary>
        /// Only null falls back to UserName: a FullName of "" returns "", and with both names null
        /// the result is null.
        /// </summary>
        public override string ToString() => FullName ?? UserName;
    }

    public partial class Role
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public bool IsAdmin { get; set; }
        public bool IsProjectBased { get; set; }
        /// <summary>
        /// Nullable, so a role may belong to no region.
        /// </summary>
        public int? RegionID { get; set; }
        public virtual Region Region { get; set; }
        /// <summary>
        /// Empty at first, as in User, so rights, users and projects can be added to a new role
        /// straight away.
        /// </summary>
        public virtual ICollection<SpecialRight> Rights { get; set; } = new HashSet<SpecialRight>();
        public virtual ICollection<User> Users { get; set; } = new HashSet<User>();
        public virtual ICollection<VisibleProject> Projects { get; set; } = new HashSet<VisibleProject>();

        /// <summary>
        /// Null when the role has no name.
        /// </summary>
        public override string ToString() => Name;
    }

    public partial class SpecialRight
    {
        public int ID { get; set; }
        /// <summary>The name of a Rights value.</summary>
        public string Name { get; set; }
        /// <summary>
        /// Nullable, so a right need not belong to any module.
        /// </summary>
        public int? ModuleID { get; set; }
        public virtual Module Module { get; set; }
        public virtual ICollection<Role> Roles { get; set; } = new HashSet<Role>();

        public override string ToString() => Name;
    }

    public partial class Module
    {
        public int ID { get; set; }
        /// <summary>The name of a ModuleType value.</summary>
        public string Name { get; set; }
        public bool IsProjectBased { get; set; }

        public override string ToString() => Name;
    }

    /// <summary>
    /// A project shared with a user, with the project roles the user holds in it.
    /// </summary>
    public partial class VisibleProject
    {
        public int ID { get; set; }
        /// <summary>
        /// UserID and ProjectID are non-nullable, so under EF6 conventions both the user and the
        /// project are required and a row cannot be saved without them.
        /// </summary>
        public int UserID { get; set; }
        public virtual User User { get; set; }
        public int ProjectID { get; set; }
        public virtual Project Project { get; set; }
        public virtual ICollection<Role> Roles { get; set; } = new HashSet<Role>();
    }

    public partial class Login
    {
        public int ID { get; set; }
        /// <summary>The user name.</summary>
        public string User { get; set; }
        /// <summary>
        /// Both dates are nullable, so a row may be stored with either one missing.
        /// </summary>
        public DateTime? LoginDate { get; set; }
        public DateTime? LogoutDate { get; set; }
        public string Host { get; set; }
        public string OS { get; set; }
        public string Domain { get; set; }
        public string Framework { get; set; }
        public string Version { get; set; }
    }

    public partial class Role
    {
        /// <summary>
        /// A second part of the partial class Role, merged by the compiler into the same type, so
        /// Description is one more mapped property of the Role entity.
        /// </summary>
        public string Description { get; set; }
    }
}
