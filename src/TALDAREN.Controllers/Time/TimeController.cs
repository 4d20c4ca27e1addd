/*
 * Reads and edits time records (days, performance entries, weekly standards and categories)
 * through the context inherited from GeneralController, scoped to the current user's EmployeeID.
 * The per-user queries return null when the user has no EmployeeID. GetDays builds a missing month
 * from the standards returned by GetTimeStandards, which in turn fills in and de-duplicates the
 * weekday standards and saves them. Changes to days and performances made here stay on the context
 * for a later save; GetTimeStandards is the only method that calls SaveChanges.
 */
using TALDAREN.Model;
using BELVOVEX.Tools;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using TALDAREN.Controllers.Configuration;


namespace TALDAREN.Controllers.Time
{
    public class TimeController : GeneralController
    {
        public TimeController(ConnectionManager connectionManager, string userName)
          : base(connectionManager, userName)
        { }

        public TimeController(string userName)
            : base(userName)
        { }

        /// <summary>
        /// Permission checks delegate to HasRight with the matching Rights value; CanEditAsAdmin
        /// also decides in TimeReportController whether every employee's performances are reported.
        /// </summary>
        public bool CanEdit()
        {
            return HasRight(Rights.EditTime);
        }

        public bool CanPrint()
        {
            return HasRight(Rights.PrintTime);
        }

        public bool CanEditAsAdmin()
        {
            return HasRight(Rights.AdminTime);
        }

        #region GetAllDays

        /// <summary>
        /// Gets all days
        /// </summary>
        public List<TimeDay> GetAllDays()
        {
            // Returns days for all employees, not just the current user, ordered by date.
            var query = context.TimeDays.OrderBy(i => i.Day);
            return Executor.GetList(query);
        }


        #endregion

        #region GetDays

        /// <summary>
        /// Gets the days for the selected month
        /// </summary>
        public List<TimeDay> GetDays(int month, int year)
        {
            if (User.EmployeeID == null)
            {
                return null;
            }

            DateTime start = new DateTime(year, month, 1);
            // end is the last day of the month: for month 2 of 2024, Feb 1 plus one month is Mar
            // 1, and minus one day is Feb 29. An invalid month or year makes the DateTime
            // constructor throw.
            DateTime end = new DateTime(year, month, 1).AddMonths(1).AddDays(-1);
            var query = context.TimeDays.Where(i => i.EmployeeID == User.EmployeeID.Value && i.Day >= start && i.Day <= end).OrderBy(i => i.Day);
            var list = Executor.GetList(query);
            // A month is generated only when the employee has no stored day in it; a month with
            // even one stored day is returned as stored, with no gaps filled. Generated days are
            // added to the context but not saved here.
            if (list == null || list.Count == 0)
            {
                var timeStandards = GetTimeStandards();
                list = new List<TimeDay>();
                for (DateTime day = start; day <= end; day = day.AddDays(1))
                {
                    TimeDay timeDay = new TimeDay { Day = day, EmployeeID = User.EmployeeID.Value };
                    context.TimeDays.Add(timeDay);

                    // Standards are matched by DayOfWeek as an int (Sunday is 0); a day without a
                    // standard keeps the TimeDay defaults for times and category.
                    var standard = timeStandards.FirstOrDefault(x => x.DayOfWeek == (int)day.DayOfWeek);
                    if (standard != null)
                    {
                        timeDay.Start = standard.Start;
                        timeDay.End = standard.End;
                        timeDay.Break = standard.Break;
                        timeDay.RequiredWork = standard.RequiredWork;
                        // A holiday takes category 2 instead of the standard's category but keeps
                        // the standard's times.
                        if (BELVOVEX.Tools.SystemTools.Dates.IsHoliday(day))
                        {
                            timeDay.CategoryID = 2;
                        }
                        else
                        {
                            timeDay.CategoryID = standard.CategoryID;
                        }
                    }

                    list.Add(timeDay);
                }
            }

            return list;
        }

        #endregion

        #region GetDay
        /// <summary>
        /// Gets the day for the selected date
        /// </summary>
        public TimeDay GetDay(DateTime day)
        {
            if (User.EmployeeID == null)
            {
                return null;
            }

            // Day is matched exactly, so callers pass a date at midnight, such as DateTime.Today.
            var query = context.TimeDays.Where(i => i.Day == day && i.EmployeeID == User.EmployeeID.Value);
            return Executor.GetFirstOrDefault(query);
        }
        #endregion

        #region RefreshDay
        /// <summary>
        /// Reloads the item with given id from database
        /// </summary>
        public void RefreshDay(TimeDay item)
        {
            // Reloads the day's own fields first and then its Performance collection, so both the
            // row and its entries match the database.
            RefreshItem(item, context.TimeDays);
            context.ReloadCollection(item, x => x.Performance);
        }
        #endregion

        #region GetAllMonths

        /// <summary>
        /// Gets for all month and all days
        /// </summary>
        public List<DateTime> GetAllMonths()
        {
            List<DateTime> list = new List<DateTime>();
            // Covers all employees' days. Months are listed by their first date from the earliest
            // day onward, and the loop advances once more after reaching the latest month: days
            // from Jan 15 to Mar 10 give Jan 1, Feb 1, Mar 1 and Apr 1, because Mar 1 <= Mar 10
            // still moves start to Apr 1.
            if (context.TimeDays.Any())
            {
                DateTime firstMonth = context.TimeDays.Min(x => x.Day);
                DateTime lastMonth = context.TimeDays.Max(x => x.Day);
                var start = new DateTime(firstMonth.Year, firstMonth.Month, 1);
                list.Add(start);
                while (start <= lastMonth)
                {
                    start = start.AddMonths(1);
                    if (!list.Contains(start))
                    {
                        list.Add(start);
                    }
                }
            }

            return list;
        }
        #endregion

        #region GetAllPerformances
        /// <summary>
        /// Gets all performances - used for reports
        /// </summary>
        public List<TimePerformance> GetAllPerformances()
        {
            // Includes Day so each performance carries its date and employee for reports; every
            // employee is covered.
            var query = context.TimePerformances.Include(x => x.Day);
            return Executor.GetList(query);
        }
        #endregion

        #region GetPerformances
        /// <summary>
        /// Gets all performances for the current user safe
        /// </summary>
        public List<TimePerformance> GetPerformances()
        {
            if (User.EmployeeID == null)
            {
                return null;
            }

            // Filters through the included Day to the current employee's performances across all
            // dates.
            var query = context.TimePerformances.Include(x => x.Day).Where(x => x.Day.EmployeeID == User.EmployeeID.Value);
            return Executor.GetList(query);
        }

        /// <summary>
        /// Gets all performances for the specified used as parameter
        /// </summary>
        public List<TimePerformance> GetPerformances(TimeDay day)
        {
            // Selects by the day's ID alone, with no check on the employee.
            var query = context.TimePerformances.Where(i => i.DayID == day.ID);
            return Executor.GetList(query);
        }
        #endregion

        #region AddPerformance
        /// <summary>
        /// Adds new performance to the selected day
        /// </summary>
        public TimePerformance AddPerformance(TimeDay day, Project project)
        {
            // Project name and cost account are copied as values; the entry is linked to the day
            // from both sides, and no Add or save is done here.
            TimePerformance item = new TimePerformance() { Project = project.Name, CostAccount = project.CostAccount };
            day.Performance.Add(item);
            item.Day = day;
            return item;
        }
        #endregion

        #region DeletePerformance

        /// <summary>
        /// Delete TimePerformance from database
        /// </summary>
        /// <param name="item">TimePerformance to delete</param>
        public void DeletePerformance(TimePerformance item)
        {
            DeleteItem(item, context.TimePerformances);
        }
        #endregion

        #region RefreshPerformance

        /// <summary>
        /// Reloads the item with given id from database
        /// </summary>
        public void RefreshPerformance(TimePerformance item)
        {
            RefreshItem(item, context.TimePerformances);
        }
        #endregion

        #region GetTimeStandards
        /// <summary>
        /// Gets list of time standards
        /// </summary>
        public List<TimeStandard> GetTimeStandards()
        {
            if (User.EmployeeID == null)
            {
                return null;
            }

            // Loads the current employee's standards with Category, ordered by DayOfWeek so the
            // duplicate removal below keeps the earliest row.
            var query = context.TimeStandards.Where(x => x.EmployeeID == User.EmployeeID.Value).Include(x => x.Category).OrderBy(x => x.DayOfWeek);
            var list = Executor.GetList(query);

            bool needSave = false;
            // Any weekday without a standard gets a default: Monday to Thursday 8:00–17:00 and
            // Friday 8:00–14:30, both with a 30-minute break and the Work category; Saturday and
            // Sunday 0:00–0:00 with no break and category 5.
            foreach (DayOfWeek day in Enum.GetValues(typeof(DayOfWeek)))
            {
                if (list.Any(x => x.DayOfWeek == (int)day))
                {
                    continue;
                }

                TimeStandard standard = new TimeStandard { EmployeeID = User.EmployeeID.Value, DayOfWeek = (int)day };
                switch (day)
                {
                    case DayOfWeek.Monday:
                    case DayOfWeek.Tuesday:
                    case DayOfWeek.Wednesday:
                    case DayOfWeek.Thursday:
                        standard.Start = new TimeSpan(8, 0, 0);
                        standard.End = new TimeSpan(17, 0, 0);
                        standard.Break = new TimeSpan(0, 30, 0);
                        standard.CategoryID = (int)TimeCategories.Work;
                        break;
                    case DayOfWeek.Friday:
                        standard.Start = new TimeSpan(8, 0, 0);
                        standard.End = new TimeSpan(14, 30, 0);
                        standard.Break = new TimeSpan(0, 30, 0);
                        standard.CategoryID = (int)TimeCategories.Work;
                        break;
                    case DayOfWeek.Sunday:
                    case DayOfWeek.Saturday:
                        standard.Start = new TimeSpan(0, 0, 0);
                        standard.End = new TimeSpan(0, 0, 0);
                        standard.Break = new TimeSpan(0, 0, 0);
                        standard.CategoryID = 5;
                        break;
                }

                context.TimeStandards.Add(standard);
                list.Add(standard);
                needSave = true;
            }

            foreach (DayOfWeek day in Enum.GetValues(typeof(DayOfWeek)))
            {
                // Where a weekday has several standards, the last one in the list is removed
                // repeatedly until only one remains.
                while (list.Count(x => x.DayOfWeek == (int)day) > 1)
                {
                    var last = list.Last(x => x.DayOfWeek == (int)day);
                    context.TimeStandards.Remove(last);
                    list.Remove(last);
                    needSave = true;
                }
            }

            // Saves only when defaults were added or duplicates removed, so a complete and unique
            // week causes no write.
            if (needSave)
            {
                context.SaveChanges();
            }
            return list;
        }
        #endregion

        #region GetTimeCategories
        /// <summary>
        /// Gets list of time categories
        /// </summary>
        public List<TimeCategory> GetTimeCategories()
        {
            var query = context.TimeCategories.OrderBy(i => i.Order);
            return Executor.GetList(query);
        }
        #endregion

        #region BtnComing
        /// <summary>
        /// Save just for Menu button Coming - time for today set actual DateTime Now
        /// </summary>
        public void SetComing()
        {
            // Only an existing row for today is updated; none is created, and the new start time
            // is not saved here.
            TimeDay day = GetDay(DateTime.Today);
            if (day != null)
            {
                day.Start = DateTime.Now.TimeOfDay;
            }
        }
        #endregion

        #region BtnGoing
        /// <summary>
        /// Save just for Menu button Going - time for today set actual DateTime Now
        /// </summary>
        public void SetGoing()
        {
            TimeDay day = GetDay(DateTime.Today);
            if (day != null)
            {
                // Sets End to the current time of day; as in SetComing, nothing happens when today
                // has no stored row, and nothing is saved.
                day.End = DateTime.Now.TimeOfDay;
            }
        }
        #endregion
    }
}
