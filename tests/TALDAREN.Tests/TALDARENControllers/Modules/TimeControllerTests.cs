/*
 * Tests the time controller in the shared database. The first GetDays call for a month creates the
 * standard week and one day per date. Each day takes its category and times from the standards,
 * with holidays and weekends set apart. A second controller reads the month back rather than
 * making it again. It also deletes a performance and checks the coming and going times recorded on
 * today's day.
 */
using System;
using System.Linq;
using TALDAREN.Controllers.Time;
using TALDAREN.Model;
using Xunit;

namespace TALDAREN.Tests.TALDARENControllers.Modules
{
    [Collection("Modules")]
    public class TimeControllerTests
    {
        private readonly CoreDatabase db;

        public TimeControllerTests(CoreDatabase db) => this.db = db;

        [Fact]
        public void MonthFromTheStandards_MarksHolidays_AndKeepsComingGoingAndPerformances()
        {
            int projectID = Modules.AddProject(db, "Sluice");
            using (var context = db.NewContext())
            {
                // The cost account is set so the performance can be shown to copy it from the
                // project.
                context.Projects.Find(projectID).CostAccount = "4711";
                context.SaveChanges();
            }

            using (var controller = new TimeController(db.Manager, TALDARENInitializer.AdminUserName))
            {
                Assert.True(controller.CanEdit() && controller.CanPrint() && controller.CanEditAsAdmin());
                // The first month makes the standard week (Monday to Thursday 8:00-17:00, Friday to 14:30), whose
                // categories the days take. May 2024: the 1st (Wednesday) is Labour Day, the 4th a Saturday.
                var days = controller.GetDays(5, 2024);
                // Seven standards, one for each day of the week.
                Assert.Equal(7, controller.GetTimeStandards().Count);
                Assert.Equal(31, days.Count);
                // The list starts at index 0, so days[0] is the 1st and days[3] the 4th.
                Assert.Equal(2, days[0].CategoryID);
                Assert.Equal((int)TimeCategories.Work, days[1].CategoryID);
                Assert.Equal(new TimeSpan(17, 0, 0), days[1].End);
                Assert.Equal(new TimeSpan(14, 30, 0), days[2].End);
                Assert.Equal(5, days[3].CategoryID);
                // A work day carries a 30-minute break.
                Assert.Equal(new TimeSpan(0, 30, 0), days[1].Break);

                // The new performance copies the project's name and cost account.
                var performance = controller.AddPerformance(days[1], controller.GetProject(projectID));
                Assert.Equal("Sluice", performance.Project);
                Assert.Equal("4711", performance.CostAccount);

                // Today's day, so that coming and going have a day to set.
                controller.GetDays(DateTime.Today.Month, DateTime.Today.Year);
                Modules.Save(controller);
                controller.SetComing();
                controller.SetGoing();
                Modules.Save(controller);
            }

            using (var controller = new TimeController(db.Manager, TALDARENInitializer.AdminUserName))
            {
                // The month is read back, not made again.
                var days = controller.GetDays(5, 2024);
                Assert.Equal(31, days.Count);
                // The categories read back match those made on the first call.
                Assert.Equal(new int?[] { 2, 1, 1, 5 }, days.Take(4).Select(x => x.CategoryID));
                // GetAllMonths lists a stored month by its first day.
                Assert.Contains(new DateTime(2024, 5, 1), controller.GetAllMonths());

                var performance = controller.GetPerformances(days[1]).Single();
                Assert.Contains(controller.GetPerformances(), x => x.ID == performance.ID);
                controller.DeletePerformance(performance);
                Modules.Save(controller);
                // RefreshDay reloads the day, so the deleted performance leaves its list.
                controller.RefreshDay(days[1]);
                Assert.Empty(days[1].Performance);

                var today = controller.GetDay(DateTime.Today);
                Assert.NotNull(today.Start);
                Assert.True(today.Start <= today.End);
                // Going was set no later than the current time of day.
                Assert.True(today.End <= DateTime.Now.TimeOfDay);
            }
        }
    }
}
