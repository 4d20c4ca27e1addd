/*
 * Gives each licensable module its own bit in a flags enum, lets callers switch single bits on or
 * off, and counts how many users' stored module masks include a given module.
 */
using TALDAREN.Model;
using System;
using System.Collections.Generic;

namespace TALDAREN.Controllers.License
{
    internal static class LicenseHelper
    {
        /// <summary>
        /// Each value is a distinct power of two (bits 0 to 14, fifteen modules), so any set of
        /// modules combines into one integer by bitwise OR.
        /// </summary>
        [Flags]
        public enum ModuleFlag
        {
            Addresses = 0x1,
            Acquisition = 0x2,
            Projects = 0x4,
            ProjectPerformance = 0x8,
            Links = 0x10,
            DailyReports = 0x20,
            ConcreteReports = 0x40,
            Deficiencies = 0x80,
            Photos = 0x100,
            Meetings = 0x200,
            Drawings = 0x400,
            Time = 0x800,
            Todo = 0x1000,
            Schedules = 0x2000,
            QC = 0x4000,
        }

        /// <summary>
        /// Clears the bit first, then sets it again only when requested, so the call gives the same
        /// result whether or not the bit was already set: Addresses|Projects (0x5) with Projects
        /// and false gives 0x1, and with true gives 0x5.
        /// </summary>
        internal static ModuleFlag SetFlag(this ModuleFlag flags, ModuleFlag flag, bool set)
        {
            flags = flags & ~flag;
            if (set)
            {
                flags |= flag;
            }

            return flags;
        }

        /// <summary>
        /// Casts each user's Modules integer to the enum; HasFlag needs every bit of a combined
        /// flag, and a zero flag counts every user.
        /// </summary>
        internal static int CountLicenses(IEnumerable<User> users, ModuleFlag flag)
        {
            int count = 0;
            foreach (var user in users)
            {
                if (((ModuleFlag)user.Modules).HasFlag(flag)) { count++; }
            }
            return count;
        }
    }
}
