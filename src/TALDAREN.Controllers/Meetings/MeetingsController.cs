using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using TALDAREN.Controllers.Configuration;
using TALDAREN.Model;

namespace TALDAREN.Controllers.Meetings
{
    /// <summary>
    /// Meetings of a project: its meeting types, their meetings with attendees, distribution list, topics and items,
    /// the project's letters and the files of the items' photos.
    /// </summary>
    public class MeetingsController : ProjectController, IDBControllerBase
    {
        #region Constructors

        public MeetingsController(ConnectionManager connectionManager, int projectID, string userName)
            : base(connectionManager, projectID, userName)
        {
        }

        public MeetingsController(int projectID, string userName)
            : base(projectID, userName)
        {
        }

        #endregion

        #region Meetings

        /// <summary>
        /// Gets the meeting types of the project, sorted by name.
        /// </summary>
        public List<MeetingType> GetMeetingTypes()
        {
            var query = context.MeetingTypes
                .Where(x => x.ProjectID == ProjectID)
                .OrderBy(x => x.Name);
            return Executor.GetList(query);
        }

        /// <summary>
        /// Gets the meetings of a meeting type, sorted by date.
        /// </summary>
        public List<Meeting> GetMeetings(MeetingType meetingType)
        {
            var query = context.Meetings
                .Where(x => x.MeetingTypeID == meetingType.ID)
                .OrderBy(x => x.Date);
            return Executor.GetList(query);
        }

        /// <summary>
        /// Loads the details of a meeting: its type with the project, attendees and distribution list with their
        /// employees, topics with their items and the items' history and responsibles.
        /// </summary>
        public void LoadMeetingDetails(Meeting item)
        {
            if (item == null)
                return;

            var query = context.Meetings
                .Include(x => x.MeetingType.Project)
                .Include(x => x.Attendees.Select(y => y.Employee))
                .Include(x => x.DistributionList.Select(y => y.Employee))
                .Include(x => x.Topics.Select(y => y.Items.Select(z => z.History)))
                .Where(x => x.ID == item.ID);
            Executor.GetList(query);
            // The items' responsibles in a query of their own, by the items' topics: MySql.Data.Entity cannot join them
            // beside the history, and joined to the topics it takes a topic's ID for an item's or an employee's.
            var topics = item.Topics.Select(x => x.ID).ToList();
            Executor.GetList(context.MeetingItemsBase.Include(x => x.Responsibles).Where(x => topics.Contains(x.TopicID)));
        }

        #endregion

        #region Letters and photos

        /// <summary>
        /// Gets the letters of the project, sorted by name.
        /// </summary>
        public List<ProjectLetter> GetLetters()
        {
            var query = context.ProjectLetters.Where(x => x.ProjectID == ProjectID).OrderBy(x => x.Name);
            return Executor.GetList(query);
        }

        /// <summary>
        /// Downloads the file of a photo, or null when it has none.
        /// </summary>
        public byte[] GetPhotoFile(Photo photo)
        {
            if (photo?.GUID == null)
                return null;

            eventsEnabled = false;
            byte[] result = DownloadFile(photo.GUID.Value, (uint?)photo.CRC);
            eventsEnabled = true;

            return result;
        }

        #endregion
    }
}
