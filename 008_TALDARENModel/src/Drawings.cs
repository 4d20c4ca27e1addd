/*
 * Drawings: their versions, files, attachments and history, the lists a project sorts them by (with the templates
 * those lists start from), designers and sendings.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;

namespace TALDAREN.Model
{
    public partial class TALDARENContext
    {
        public virtual DbSet<DrawingAttachment> DrawingAttachments { get; set; }
        public virtual DbSet<Drawing> Drawings { get; set; }
        public virtual DbSet<DrawingVersion> DrawingVersions { get; set; }
        public virtual DbSet<DrawingChange> DrawingChanges { get; set; }
        public virtual DbSet<DrawingFile> DrawingFiles { get; set; }
        public virtual DbSet<DrawingHistoryItem> DrawingHistoryItems { get; set; }
        public virtual DbSet<DrawingCustomAttribute> DrawingCustomAttributes { get; set; }
        public virtual DbSet<Designer> Designers { get; set; }
        public virtual DbSet<DesignPhase> DesignPhases { get; set; }
        public virtual DbSet<DesignState> DesignStates { get; set; }
        public virtual DbSet<DrawingKind> DrawingKinds { get; set; }
        public virtual DbSet<DrawingType> DrawingTypes { get; set; }
        public virtual DbSet<DesignPhaseTemplate> DesignPhaseTemplates { get; set; }
        public virtual DbSet<DesignStateTemplate> DesignStateTemplates { get; set; }
        public virtual DbSet<DrawingKindTemplate> DrawingKindTemplates { get; set; }
        public virtual DbSet<DrawingTypeTemplate> DrawingTypeTemplates { get; set; }
        public virtual DbSet<SendingItem> SendingItems { get; set; }
        public virtual DbSet<SendingDrawing> SendingDrawings { get; set; }
    }

    public partial class DrawingAttachment : IGeneralFileAttachment
    {
        public int ID { get; set; }
        public Guid? GUID { get; set; }
    }

    public partial class Drawing
    {
        public int ID { get; set; }
        public virtual ICollection<DrawingAttachment> Attachments { get; set; } = new HashSet<DrawingAttachment>();
        public virtual ICollection<DrawingHistoryItem> History { get; set; } = new HashSet<DrawingHistoryItem>();
        public virtual ICollection<DrawingVersion> Versions { get; set; } = new HashSet<DrawingVersion>();
    }

    public partial class DrawingVersion
    {
        public int ID { get; set; }
        public virtual ICollection<DrawingChange> Changes { get; set; } = new HashSet<DrawingChange>();
        public virtual ICollection<DrawingFile> Files { get; set; } = new HashSet<DrawingFile>();
    }

    public partial class DrawingFile : IGeneralFileAttachment
    {
        public int ID { get; set; }
        public Guid? GUID { get; set; }
    }

    public partial class DrawingChange
    {
        public int ID { get; set; }
    }

    public partial class DrawingHistoryItem
    {
        public int ID { get; set; }
    }

    public partial class DrawingCustomAttribute
    {
        public int ID { get; set; }
    }

    public partial class Designer
    {
        public int ID { get; set; }
        public virtual Company Company { get; set; }
    }

    public partial class DesignPhase
    {
        public int ID { get; set; }
    }

    public partial class DesignState
    {
        public int ID { get; set; }
    }

    public partial class DrawingKind
    {
        public int ID { get; set; }
    }

    public partial class DrawingType
    {
        public int ID { get; set; }
    }

    public partial class DesignPhaseTemplate
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string Symbol { get; set; }
        public int Order { get; set; }
    }

    public partial class DesignStateTemplate
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string Symbol { get; set; }
        public int Order { get; set; }
    }

    public partial class DrawingKindTemplate
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string Symbol { get; set; }
        public int Order { get; set; }
    }

    public partial class DrawingTypeTemplate
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string Symbol { get; set; }
        public int Order { get; set; }
    }

    public partial class SendingItem
    {
        public int ID { get; set; }
        public virtual ICollection<SendingDrawing> SendingDrawings { get; set; } = new HashSet<SendingDrawing>();
    }

    public partial class SendingDrawing
    {
        public int ID { get; set; }
    }
}
