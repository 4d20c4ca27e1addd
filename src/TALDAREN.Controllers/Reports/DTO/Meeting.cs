using System.Collections.Generic;

namespace TALDAREN.Controllers.Reports.DTO
{
    /// <summary>
    /// Class for a Meeting
    /// </summary>
    public class Meeting
    {
        /// <summary>
        /// Meeting constructor
        /// </summary>
        public Meeting() { }

        /// <summary>
        /// attendees
        /// </summary>
        public List<MeetingAttendee> Attendees { get; } = new List<MeetingAttendee>();

        /// <summary>
        /// distribution lists
        /// </summary>
        public List<MeetingDistributionItem> DistributionList { get; } = new List<MeetingDistributionItem>();

        /// <summary>
        /// topics
        /// </summary>
        public List<Topic> Topics { get; } = new List<Topic>();

        /// <summary>
        /// comment
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// date
        /// </summary>
        public System.DateTime? Date { get; set; }
        /// <summary>
        /// datesigned
        /// </summary>
        public string DateSigned { get; set; }
        /// <summary>
        /// subject
        /// </summary>
        public string Headline { get; set; }
        /// <summary>
        /// location
        /// </summary>
        public string Location { get; set; }
        /// <summary>
        /// locked
        /// </summary>
        public bool Locked { get; set; }
        /// <summary>
        /// meeting type
        /// </summary>
        public string MeetingType { get; set; }
        /// <summary>
        /// signed by
        /// </summary>
        public string PersonSigned { get; set; }
        /// <summary>
        /// time
        /// </summary>
        public string Time { get; set; }
    }

    /// <summary>
    /// Class for a meeting topic
    /// </summary>
    public class Topic
    {
        /// <summary>
        /// items
        /// </summary>
        public List<MeetingItem> Items { get; } = new List<MeetingItem>();

        /// <summary>
        /// sort order
        /// </summary>
        public int Sort { get; set; }
        /// <summary>
        /// name
        /// </summary>
        public string Name { get; set; }
    }

    /// <summary>
    /// Meeting item
    /// </summary>
    public class MeetingItem
    {
        /// <summary>
        /// Meeting item constructor
        /// </summary>
        public MeetingItem() { }

        /// <summary>
        /// history
        /// </summary>
        public List<MeetingItemHistory> History { get; } = new List<MeetingItemHistory>();

        /// <summary>
        /// photos
        /// </summary>
        public List<Photo> Photos { get; } = new List<Photo>();

        /// <summary>
        /// responsibles
        /// </summary>
        public List<MeetingItemResponsible> Responsibles { get; } = new List<MeetingItemResponsible>();

        /// <summary>
        /// comments
        /// </summary>
        public string Comments { get; set; }
        /// <summary>
        /// date
        /// </summary>
        public System.DateTime? Date { get; set; }
        /// <summary>
        /// description
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// date done
        /// </summary>
        public System.DateTime? DoneOn { get; set; }
        /// <summary>
        /// headline
        /// </summary>
        public string Headline { get; set; }
        /// <summary>
        /// initiated by
        /// </summary>
        public string InitiatedBy { get; set; }
        /// <summary>
        /// done
        /// </summary>
        public bool IsDone { get; set; }
        /// <summary>
        /// original meeting
        /// </summary>
        public string OriginalMeeting { get; set; }
        /// <summary>
        /// print details
        /// </summary>
        public bool PrintDetails { get; set; }
        /// <summary>
        /// running point
        /// </summary>
        public bool RunningPoint { get; set; }
        /// <summary>
        /// structure
        /// </summary>
        public string Structure { get; set; }
        /// <summary>
        /// todo until
        /// </summary>
        public System.DateTime? TodoUntil { get; set; }
        /// <summary>
        /// topic
        /// </summary>
        public string Topic { get; set; }
        /// <summary>
        /// wbsitem
        /// </summary>
        public string WBSItem { get; set; }
    }

    /// <summary>
    /// Class for a meeting item responsible
    /// </summary>
    public class MeetingItemResponsible
    {
        /// <summary>
        /// company
        /// </summary>
        public string Company { get; set; }
        /// <summary>
        /// employee
        /// </summary>
        public string Employee { get; set; }
    }

    /// <summary>
    /// Class for a meeting attendee
    /// </summary>
    public class MeetingAttendee
    {
        /// <summary>
        /// employee
        /// </summary>
        public string Employee { get; set; }
        /// <summary>
        /// company
        /// </summary>
        public string Company { get; set; }
        /// <summary>
        /// comment
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// responsibility
        /// </summary>
        public string Responsibility { get; set; }
        /// <summary>
        /// phone number
        /// </summary>
        public string PhoneNumber { get; set; }
        /// <summary>
        /// email address
        /// </summary>
        public string EmailAddress { get; set; }
    }

    /// <summary>
    /// Class for a meeting distribution item
    /// </summary>
    public class MeetingDistributionItem
    {
        /// <summary>
        /// employee
        /// </summary>
        public string Employee { get; set; }
        /// <summary>
        /// company
        /// </summary>
        public string Company { get; set; }
        /// <summary>
        /// comment
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// responsibility
        /// </summary>
        public string Responsibility { get; set; }
        /// <summary>
        /// phone number
        /// </summary>
        public string PhoneNumber { get; set; }
        /// <summary>
        /// email address
        /// </summary>
        public string EmailAddress { get; set; }
    }

    /// <summary>
    /// Class for a meeting item history
    /// </summary>
    public class MeetingItemHistory
    {
        /// <summary>
        /// date
        /// </summary>
        public System.DateTime Date { get; set; }
        /// <summary>
        /// initiated by
        /// </summary>
        public string InitiatedBy { get; set; }
        /// <summary>
        /// responsibles
        /// </summary>
        public string Responsibles { get; set; }
        /// <summary>
        /// text
        /// </summary>
        public string Text { get; set; }
        /// <summary>
        /// todo until
        /// </summary>
        public System.DateTime? TodoUntil { get; set; }
    }

    /// <summary>
    /// Class for the meeting items of an employee
    /// </summary>
    public class MeetingItemEmployee
    {
        /// <summary>
        /// Meeting item employee constructor
        /// </summary>
        public MeetingItemEmployee() { }

        /// <summary>
        /// meeting items
        /// </summary>
        public List<MeetingItem> MeetingItems { get; } = new List<MeetingItem>();

        /// <summary>
        /// name
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// company
        /// </summary>
        public string Company { get; set; }
    }
}
