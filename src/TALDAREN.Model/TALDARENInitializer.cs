/*
 * Creates the schema when the database does not exist yet and seeds what any job needs to begin: one Module per
 * ModuleType, one SpecialRight per Rights value (Name = the enum's name) in its module, an administrator role holding
 * every right, and the user AdminUserName (password AdminPassword) in that role, the employee AdminRoleName (the
 * controllers record the working user's employee) in the company AdminRoleName; the time categories and the
 * opportunity status the controllers address by ID.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using BELVOVEX.Tools.Security;

namespace TALDAREN.Model
{
    public class TALDARENInitializer : CreateDatabaseIfNotExists<TALDARENContext>
    {
        public const string AdminRoleName = "Administrator";
        public const string AdminUserName = "admin";
        public const string AdminPassword = "admin";

        private static readonly ModuleType[] projectModules =
        {
            ModuleType.ConcreteReports, ModuleType.DailyReports, ModuleType.Deficiencies, ModuleType.DrawingLogs, ModuleType.Drawings,
            ModuleType.Meetings, ModuleType.Photos, ModuleType.ProjectPerformance, ModuleType.QC, ModuleType.Schedule,
        };

        // The module of a right: the first entry whose text the right's name contains; Projects otherwise.
        private static readonly Tuple<string, ModuleType>[] rightModules =
        {
            Tuple.Create("Opportunit", ModuleType.Acquisition), Tuple.Create("Acquisition", ModuleType.Acquisition),
            Tuple.Create("SubmissionResults", ModuleType.Acquisition), Tuple.Create("Address", ModuleType.AddressBook),
            Tuple.Create("EmployeeData", ModuleType.AddressBook), Tuple.Create("Concrete", ModuleType.ConcreteReports),
            Tuple.Create("DailyReports", ModuleType.DailyReports), Tuple.Create("Deficiencies", ModuleType.Deficiencies),
            Tuple.Create("Drawings", ModuleType.Drawings), Tuple.Create("Photo", ModuleType.Photos),
            Tuple.Create("ProjectPerformance", ModuleType.ProjectPerformance), Tuple.Create("QC", ModuleType.QC),
            Tuple.Create("Time", ModuleType.Time), Tuple.Create("ToDo", ModuleType.ToDo), Tuple.Create("Links", ModuleType.Links),
            Tuple.Create("_User", ModuleType.UserPermissions), Tuple.Create("_Roles", ModuleType.UserPermissions),
            Tuple.Create("EmailLists", ModuleType.ADMIN_MAIL), Tuple.Create("Intranet", ModuleType.Help),
            Tuple.Create("ApplicationSettings", ModuleType.Options), Tuple.Create("Reports", ModuleType.Options),
            Tuple.Create("AdministrationOfCompany", ModuleType.Options),
        };

        public static ModuleType GetModuleType(Rights right)
        {
            var name = right.ToString();
            return rightModules.FirstOrDefault(x => name.IndexOf(x.Item1, StringComparison.OrdinalIgnoreCase) >= 0)?.Item2 ?? ModuleType.Projects;
        }

        protected override void Seed(TALDARENContext context)
        {
            var modules = new Dictionary<ModuleType, Module>();
            foreach (ModuleType type in Enum.GetValues(typeof(ModuleType)))
            {
                modules[type] = context.Modules.Add(new Module { Name = type.ToString(), IsProjectBased = projectModules.Contains(type) });
            }

            var role = context.Roles.Add(new Role { Name = AdminRoleName, IsAdmin = true, IsProjectBased = false });
            foreach (Rights right in Enum.GetValues(typeof(Rights)))
            {
                role.Rights.Add(context.SpecialRights.Add(new SpecialRight { Name = right.ToString(), Module = modules[GetModuleType(right)] }));
            }

            var user = context.Users.Add(new User
            {
                UserName = AdminUserName,
                FullName = AdminRoleName,
                PasswordHash = PasswordHelper.GetPasswordHash(AdminPassword),
                Employee = new Employee { LastName = AdminRoleName, Company = new Company { Name = AdminRoleName } },
            });
            user.GeneralRoles.Add(role);

            context.SaveChanges();

            // Rows the controllers address by ID (auto-increment from 1, so one save each keeps the order):
            // TimeCategories.Work (1), holiday (2) and day off (5) in TimeController, OpportunityStatuses.Identified (1) in
            // AcquisitionController.
            var timeCategories = new[] { "Work", "Holiday", "Vacation", "Illness", "Day off" };
            for (int i = 0; i < timeCategories.Length; i++)
            {
                context.TimeCategories.Add(new TimeCategory { NameDE = timeCategories[i], Order = i + 1 });
                context.SaveChanges();
            }
            context.OpportunityStatuses.Add(new OpportunityStatus { NameDE = "Identified", Order = 1 });
            context.SaveChanges();
        }
    }
}
