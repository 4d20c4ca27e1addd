/*
 * Meetings by type: attendees, distribution, topics with their items and history, attachments; meeting templates.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;

namespace TALDAREN.Model
{
    public partial class TALDARENContext
    {
        public virtual DbSet<MeetingAttachment> MeetingAttachments { get; set; }
        public virtual DbSet<MeetingType> MeetingTypes { get; set; }
        public virtual DbSet<Meeting> Meetings { get; set; }
        public virtual DbSet<MeetingAttendee> MeetingAttendees { get; set; }
        public virtual DbSet<MeetingDistributionItem> MeetingDistributionItems { get; set; }
        public virtual DbSet<Topic> Topics { get; set; }
        public virtual DbSet<MeetingItemBase> MeetingItemsBase { get; set; }
        public virtual DbSet<MeetingHistoryItem> MeetingHistoryItems { get; set; }
        public virtual DbSet<MeetingTemplate> MeetingTemplates { get; set; }
        public virtual DbSet<MeetingTopicTemplate> MeetingTopicTemplates { get; set; }
    }

    public partial class MeetingAttachment : IGeneralFileAttachment
    {
        public int ID { get; set; }
        public Guid? GUID { get; set; }
    }

    public partial class MeetingType
    {
        public int ID { get; set; }
        public virtual ICollection<Meeting> Meetings { get; set; } = new HashSet<Meeting>();
    }

    public partial class Meeting
    {
        public int ID { get; set; }
        public virtual ICollection<MeetingAttachment> Attachments { get; set; } = new HashSet<MeetingAttachment>();
        public virtual ICollection<MeetingAttendee> Attendees { get; set; } = new HashSet<MeetingAttendee>();
        public virtual ICollection<MeetingDistributionItem> DistributionList { get; set; } = new HashSet<MeetingDistributionItem>();
        public virtual ICollection<Topic> Topics { get; set; } = new HashSet<Topic>();
    }

    public partial class MeetingAttendee
    {
        public int ID { get; set; }
    }

    public partial class MeetingDistributionItem
    {
        public int ID { get; set; }
    }

    public partial class Topic
    {
        public int ID { get; set; }
        public virtual ICollection<MeetingItemBase> Items { get; set; } = new HashSet<MeetingItemBase>();
    }

    public partial class MeetingItemBase
    {
        public int ID { get; set; }
        public virtual ICollection<MeetingHistoryItem> History { get; set; } = new HashSet<MeetingHistoryItem>();
    }

    public partial class MeetingHistoryItem
    {
        public int ID { get; set; }
    }

    public partial class MeetingTemplate
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public virtual ICollection<MeetingTopicTemplate> Topics { get; set; } = new HashSet<MeetingTopicTemplate>();
    }

    public partial class MeetingTopicTemplate
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public int Order { get; set; }
        public virtual MeetingTemplate MeetingTemplate { get; set; }
    }
}
