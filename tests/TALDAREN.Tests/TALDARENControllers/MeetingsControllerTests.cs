/*
 * Seeds two projects through one context with letters, meeting types, meetings and a meeting item
 * with its photo, writing the photo's bytes into the directory store under the photo's GUID. A
 * MeetingsController built with the database manager must list only this project's types and
 * meetings, in order, and fill in details on LoadMeetingDetails. One built from project and user
 * alone must list this project's letters and return the photo file.
 */
using System;
using System.IO;
using System.Linq;
using TALDAREN.Controllers.Meetings;
using TALDAREN.Model;
using Xunit;

namespace TALDAREN.Tests.TALDARENControllers
{
    [Collection("Core")]
    public class MeetingsControllerTests
    {
        private readonly CoreDatabase db;

        public MeetingsControllerTests(CoreDatabase db) => this.db = db;

        [Fact]
        public void TypesMeetingsDetailsLettersAndPhotoFile()
        {
            var content = new byte[] { 1, 2, 3 };
            var photoFile = Guid.NewGuid();
            File.WriteAllBytes(Path.Combine(db.Connection.DirectoryPath, photoFile.ToString()), content);
            int projectID, photoID;
            using (var context = db.NewContext())
            {
                var project = context.Projects.Add(new Project { Name = "Meetings" });
                var other = context.Projects.Add(new Project { Name = "Other" });
                // Saved here so project.ID and other.ID are set before the letters that take them
                // are added.
                context.SaveChanges();
                projectID = project.ID;
                context.ProjectLetters.Add(new ProjectLetter { ProjectID = project.ID, Name = "Invitation" });
                context.ProjectLetters.Add(new ProjectLetter { ProjectID = project.ID, Name = "Agenda" });
                context.ProjectLetters.Add(new ProjectLetter { ProjectID = other.ID, Name = "Notice" });

                var anna = context.Employees.Add(new Employee { FirstName = "Anna", LastName = "Site" });
                var site = context.MeetingTypes.Add(new MeetingType { Project = project, Name = "Site meeting" });
                context.MeetingTypes.Add(new MeetingType { Project = project, Name = "Jour fixe" });
                // The other project's type and letter must not show up through a controller for
                // this project.
                context.MeetingTypes.Add(new MeetingType { Project = other, Name = "Elsewhere" });
                // Both the dates and the headlines put First before Second.
                site.Meetings.Add(new Meeting { Headline = "Second", Date = new DateTime(2024, 3, 8) });
                var first = new Meeting { Headline = "First", Date = new DateTime(2024, 3, 1) };
                site.Meetings.Add(first);
                first.Attendees.Add(new MeetingAttendee { Employee = anna, Comment = "chair" });
                first.DistributionList.Add(new MeetingDistributionItem { Employee = anna });
                var topic = new Topic { Name = "Works", Sort = 1 };
                first.Topics.Add(topic);
                var item = new MeetingItem { Headline = "Scaffold", InitiatedBy = anna };
                item.Responsibles.Add(anna);
                item.History.Add(new MeetingHistoryItem { Date = new DateTime(2024, 3, 1), Text = "ordered" });
                // The photo points at the file written above through its GUID.
                var photo = new Photo { ProjectID = project.ID, GUID = photoFile };
                item.Photos.Add(photo);
                topic.Items.Add(item);
                context.SaveChanges();
                photoID = photo.ID;
            }

            using (var c = new MeetingsController(db.Manager, projectID, "admin"))
            {
                // Collects errors the controller reports; none may be raised by the reads below.
                var errors = TALDAREN.Tests.DailyReports.Site.Errors(c);
                var types = c.GetMeetingTypes();
                // Types come sorted by name, and types[0], Jour fixe, has no meetings.
                Assert.Equal(new[] { "Jour fixe", "Site meeting" }, types.Select(x => x.Name));
                Assert.Empty(c.GetMeetings(types[0]));
                var meetings = c.GetMeetings(types[1]).ToList();
                Assert.Equal(new[] { "First", "Second" }, meetings.Select(x => x.Headline));
                var meeting = meetings[0];
                // The attendee, distribution item, topic item, history and responsibles checked
                // next are read after this call; Employee.Name joins first and last name.
                c.LoadMeetingDetails(meeting);
                Assert.Equal("Meetings", meeting.MeetingType.Project.Name);
                Assert.Equal("Anna Site", meeting.Attendees.Single().Employee.Name);
                Assert.Equal("Anna Site", meeting.DistributionList.Single().Employee.Name);
                var details = meeting.Topics.Single().Items.Single();
                Assert.Equal("ordered", details.History.Single().Text);
                Assert.Equal("Anna Site", details.Responsibles.Single().Name);
                Assert.Empty(errors);
            }

            using (var c = new MeetingsController(projectID, "admin"))
            {
                Assert.Equal(new[] { "Agenda", "Invitation" }, c.GetLetters().Select(x => x.Name));
                Photo photo;
                // The Photo is read in a context of its own and then passed to the controller.
                using (var context = db.NewContext())
                    photo = context.Photos.Single(x => x.ID == photoID);
                Assert.Equal(content, c.GetPhotoFile(photo));
                // A photo with no stored file gives null rather than throwing.
                Assert.Null(c.GetPhotoFile(new Photo()));
            }
        }
    }
}
