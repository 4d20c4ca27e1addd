/*
 * Drives the daily report controller against the shared Core fixture. The first test adds reports
 * out of order and checks the numbering by day. It fills one report with workers, work items,
 * machines, deliveries, a distortion and an instruction, copies it into another day and deletes
 * it. The second test checks what a report shows from the rest of the project on its day: photos,
 * meetings and deficiencies. Fresh controllers and direct database contexts show what was saved,
 * and the error lists must stay empty.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using TALDAREN.Controllers.DailyReports;
using TALDAREN.Model;
using TALDAREN.Tests.TALDARENControllers;
using Xunit;

namespace TALDAREN.Tests.DailyReports
{
    [Collection("Core")]
    public class DailyReportsControllerTests
    {
        private readonly CoreDatabase db;

        public DailyReportsControllerTests(CoreDatabase db) => this.db = db;

        [Fact]
        public void ReportsNumberedByDayWithTheirDetailsCopiedFromAnotherDay()
        {
            var site = new Site(db, "Harbour wall");
            var monday = new DateTime(2024, 3, 4);
            using (var c = new DailyReportsController(db.Manager, site.ProjectID, Site.UserName))
            {
                var errors = Site.Errors(c);
                // The site user may edit and print but does not act as the client.
                Assert.True(c.CanEdit() && c.CanPrint() && !c.CanEditAsClient());
                var company = c.GetCompany(site.CompanyID);

                // The report is added with a time of day, but its Day holds the date alone.
                var wednesday = c.AddDailyReport(monday.AddDays(2).AddHours(15));
                wednesday.WorkTimeStart = TimeSpan.FromHours(7);
                wednesday.WorkTimeEnd = TimeSpan.FromHours(16);
                Assert.True(c.SaveChanges());
                // An earlier day comes first in the numbering and takes the work times of the latest report.
                var mon = c.AddDailyReport(monday.AddHours(9));
                Assert.True(c.SaveChanges());
                Assert.Equal(monday.AddDays(2), wednesday.Day);
                // After saving, numbers follow the order of the days: Monday is 1 and Wednesday is
                // 2.
                Assert.Equal(new int?[] { 1, 2 }, c.GetDailyReports().Select(x => x.Number));
                Assert.Equal(TimeSpan.FromHours(16), mon.WorkTimeEnd);
                Assert.Equal(mon.ID, c.GetDailyReport(monday).ID);

                var worker = c.AddWorker(mon, company);
                worker.Craftsmen = 4;
                worker.Foremen = 1;
                var work = c.AddWorkItem(mon, company);
                work.Description = "Formwork";
                work.Location = "Axis 3";
                var crane = c.AddMachine();
                crane.Name = "Crane";
                var operation = c.AddMachineOperation(mon, company);
                operation.Machine = crane;
                operation.Number = 1;
                operation.Hours = 8;
                var delivery = c.AddMaterialDelivery(mon, company);
                delivery.Material = "Rebar";
                delivery.Quantity = 12.5;
                delivery.Unit = "t";
                c.AddDistortion(mon);
                c.AddInstruction(mon, company, c.GetEmployee(site.EmployeeID));
                mon.Comments = "Dry, 12 °C";
                wednesday.InternalComments = "Own text stays";
                Assert.True(c.SaveChanges());

                // Four craftsmen plus one foreman, read back through both the list and the single
                // lookup.
                Assert.Equal(5, c.GetWorkers(mon).Single().Craftsmen + c.GetWorker(worker.ID).Foremen);
                Assert.Equal("Axis 3", c.GetWorkItems(mon).Single().Location);
                Assert.Equal("Crane", c.GetMachineOperations(mon).Single().Machine.Name);
                Assert.Equal(new[] { "Crane" }, c.GetMachines().Select(x => x.Name));
                Assert.Equal(12.5, c.GetMaterialDeliveries(mon).Single().Quantity);
                Assert.Single(c.GetDistortions(mon));
                Assert.Equal("Sam Site", c.GetInstructions(mon).Single().Employee.Name);

                // Copying Monday into Wednesday: the empty texts and every worker, work item, machine and delivery.
                c.CopyDataFromReport(wednesday, monday);
                Assert.Equal("Dry, 12 °C", wednesday.Comments);
                Assert.Equal("Own text stays", wednesday.InternalComments);
                Assert.Equal(4, c.GetWorkers(wednesday).Single().Craftsmen);
                Assert.Equal("Formwork", c.GetWorkItems(wednesday).Single().Description);
                Assert.Equal(8, c.GetMachineOperations(wednesday).Single().Hours);
                Assert.Equal("Rebar", c.GetMaterialDeliveries(wednesday).Single().Material);
                Assert.Empty(c.GetDistortions(wednesday));

                // A filter given as a delegate (it was handed to the SQL query, which cannot run it: no reports).
                Assert.Equal(new[] { wednesday.ID }, c.GetDailyReports(x => x.Day > monday).Select(x => x.ID));

                // Deleting Monday with its details renumbers Wednesday.
                c.DeleteDailyReport(mon);
                Assert.True(c.SaveChanges());
                Assert.Equal(new[] { 1 }, c.GetDailyReports().Select(x => x.Number.Value));
                Assert.Empty(errors);
            }
            using (var context = db.NewContext())
                Assert.Equal(1, context.Workers.Count(x => x.DailyReport.ProjectID == site.ProjectID));
        }

        [Fact]
        public void ReportShowsThePhotosMeetingsAndDeficienciesOfItsDay()
        {
            var site = new Site(db, "Depot");
            var day = new DateTime(2024, 5, 6);
            int photoID, meetingID;
            using (var context = db.NewContext())
            {
                // The meeting belongs to the project through its type and is dated on the report's
                // day.
                var type = context.MeetingTypes.Add(new MeetingType { Name = "Site meeting", ProjectID = site.ProjectID });
                var meeting = context.Meetings.Add(new Meeting { MeetingType = type, Date = day, Time = "10:00", Headline = "Weekly", Location = "Container" });
                var photo = context.Photos.Add(new Photo { ProjectID = site.ProjectID, Internal = true, FileName = "a.jpg" });
                // This photo is internal and entered by a client, so it is hidden from the site
                // user below.
                context.Photos.Add(new Photo { ProjectID = site.ProjectID, Internal = true, EnteredByClient = true });
                // Deficiency 1 is entered on the day and 2 is entered earlier but changed on the
                // day; 3 is neither, so only 1 and 2 belong to the report.
                context.Deficiencies.Add(new Deficiency { ProjectID = site.ProjectID, Number = 1, DateEntered = day.AddHours(11) });
                context.Deficiencies.Add(new Deficiency { ProjectID = site.ProjectID, Number = 2, DateEntered = day.AddDays(-3), StatusDate = day.AddHours(8) });
                context.Deficiencies.Add(new Deficiency { ProjectID = site.ProjectID, Number = 3, DateEntered = day.AddDays(-3) });
                context.SaveChanges();
                meetingID = meeting.ID;
                photoID = photo.ID;
            }

            using (var c = new DailyReportsController(db.Manager, site.ProjectID, Site.UserName))
            {
                var errors = Site.Errors(c);
                var report = c.AddDailyReport(day);
                Assert.True(c.SaveChanges());

                // Internal photos entered by a client are not shown to others.
                Assert.Equal(new[] { photoID }, c.GetPhotos().Select(x => x.ID));
                c.AddPhotoToDailyReport(report, c.GetPhoto(photoID));
                Assert.True(c.SaveChanges());
                Assert.Equal("a.jpg", c.GetPhotos(report).Single().FileName);
                // A second controller loads the details of the saved report from scratch, without
                // errors.
                using (var fresh = new DailyReportsController(db.Manager, site.ProjectID, Site.UserName))
                {
                    var freshErrors = Site.Errors(fresh);
                    fresh.LoadDailyReportDetails(new List<DailyReport> { fresh.GetDailyReport(report.ID) });
                    Assert.Empty(freshErrors);
                }
                c.RemovePhotoFromDailyReport(report, c.GetPhoto(photoID));
                Assert.True(c.SaveChanges());
                Assert.Empty(c.GetPhotos(report));

                // The project's meetings of the day are taken over and kept up to date; own entries stay.
                var meeting = c.GetMeetings(report).Single();
                Assert.Equal(new object[] { "Weekly", "Site meeting", "10:00", meetingID }, new object[] { meeting.Header, meeting.MeetingType, meeting.Time, meeting.MeetingID });
                c.AddMeeting(report).Header = "Visit of the client";
                Assert.True(c.SaveChanges());
                using (var context = db.NewContext())
                {
                    context.Meetings.Find(meetingID).Headline = "Weekly (moved)";
                    context.SaveChanges();
                }
                // A fresh controller picks up the changed headline, and saving stores the
                // refreshed copy.
                using (var fresh = new DailyReportsController(db.Manager, site.ProjectID, Site.UserName))
                {
                    var again = fresh.GetDailyReport(report.ID);
                    Assert.Equal(new[] { "Visit of the client", "Weekly (moved)" }, fresh.GetMeetings(again).Select(x => x.Header).OrderBy(x => x));
                    Assert.True(fresh.SaveChanges());
                    using (var context = db.NewContext())
                    {
                        context.Meetings.Remove(context.Meetings.Find(meetingID));
                        context.SaveChanges();
                    }
                    // Once the project meeting is gone, its copy is dropped on the next read while
                    // own entries remain, as the database check below shows.
                    Assert.Equal(new[] { "Visit of the client" }, fresh.GetMeetings(again).Select(x => x.Header));
                    Assert.True(fresh.SaveChanges());
                }
                using (var context = db.NewContext())
                    Assert.Equal(new[] { "Visit of the client" }, context.DailyReportMeetings.Where(x => x.DailyReportID == report.ID).Select(x => x.Header));

                // Deficiencies entered or changed on the day.
                Assert.Equal(new int?[] { 1, 2 }, c.GetDeficiencies(report).Select(x => x.Number).OrderBy(x => x));
                Assert.Empty(errors);
            }
        }
    }
}
