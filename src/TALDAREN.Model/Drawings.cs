/*
 * Drawings: their attachments, versions with files and changes, history, transmittals (sending items) and the
 * project's catalogues (designers, design phases and states, drawing kinds and types, custom attributes) with the
 * admin templates they are copied from.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration;
using System.Linq;

namespace TALDAREN.Model
{
    public partial class TALDARENContext
    {
        /// <summary>
        /// The sets cover drawings, their transmittals, the per-project catalogues and their
        /// template tables; SendingItems returns outgoing and incoming items alike, and OfType
        /// narrows a query to one kind.
        /// </summary>
        public virtual DbSet<DrawingAttachment> DrawingAttachments { get; set; }
        public virtual DbSet<Drawing> Drawings { get; set; }
        public virtual DbSet<DrawingVersion> DrawingVersions { get; set; }
        public virtual DbSet<DrawingFile> DrawingFiles { get; set; }
        public virtual DbSet<DrawingChange> DrawingChanges { get; set; }
        public virtual DbSet<DrawingHistoryItem> DrawingHistoryItems { get; set; }
        public virtual DbSet<SendingItem> SendingItems { get; set; }
        public virtual DbSet<SendingDrawing> SendingDrawings { get; set; }
        public virtual DbSet<Designer> Designers { get; set; }
        public virtual DbSet<DesignPhase> DesignPhases { get; set; }
        public virtual DbSet<DesignState> DesignStates { get; set; }
        public virtual DbSet<DrawingKind> DrawingKinds { get; set; }
        public virtual DbSet<DrawingType> DrawingTypes { get; set; }
        public virtual DbSet<DrawingCustomAttribute> DrawingCustomAttributes { get; set; }
        public virtual DbSet<DesignPhaseTemplate> DesignPhaseTemplates { get; set; }
        public virtual DbSet<DesignStateTemplate> DesignStateTemplates { get; set; }
        public virtual DbSet<DrawingKindTemplate> DrawingKindTemplates { get; set; }
        public virtual DbSet<DrawingTypeTemplate> DrawingTypeTemplates { get; set; }
    }

    public partial class DrawingAttachment : IFileAttachment
    {
        public int ID { get; set; }
        public Guid? GUID { get; set; }
        public string FileName { get; set; }
        public DateTime? FileDate { get; set; }
        public int? FileSize { get; set; }
        public double? CRC { get; set; }
        public string Description { get; set; }
        public int DrawingID { get; set; }
        public virtual Drawing Drawing { get; set; }
    }

    public partial class Drawing
    {
        public int ID { get; set; }
        /// <summary>
        /// This is the foreign key of the Project navigation declared in the second Drawing part
        /// below; EF pairs the two by name.
        /// </summary>
        public int ProjectID { get; set; }
        public string Number { get; set; }
        public string ClientNumber { get; set; }
        public string Description { get; set; }
        public string Comment { get; set; }
        public string DesignedBy { get; set; }
        public DateTime? DateDesigned { get; set; }
        public string Scale { get; set; }
        public string Size { get; set; }
        /// <summary>
        /// Designer, kind, type, custom attribute and WBS item are optional links; each nullable ID
        /// pairs with the navigation after it, and a null ID leaves the drawing without that entry.
        /// </summary>
        public int? DesignerID { get; set; }
        public virtual Designer Designer { get; set; }
        public int? DrawingKindID { get; set; }
        public virtual DrawingKind DrawingKind { get; set; }
        public int? DrawingTypeID { get; set; }
        public virtual DrawingType DrawingType { get; set; }
        public int? CustomAttributeID { get; set; }
        public virtual DrawingCustomAttribute CustomAttribute { get; set; }
        public int? WBSItemID { get; set; }
        public virtual WBSItem WBSItem { get; set; }
        // A list keeps the order the versions were added in: the last one is the current version.
        public virtual ICollection<DrawingVersion> Versions { get; set; } = new List<DrawingVersion>();
        /// <summary>
        /// History and attachments are unordered sets, unlike Versions.
        /// </summary>
        public virtual ICollection<DrawingHistoryItem> History { get; set; } = new HashSet<DrawingHistoryItem>();
        public virtual ICollection<DrawingAttachment> Attachments { get; set; } = new HashSet<DrawingAttachment>();

        /// <summary>The latest version (the last one added), or null when the drawing has none.</summary>
        [NotMapped]
        public DrawingVersion CurrentVersion => Versions.LastOrDefault();

        /// <summary>
        /// Shows the drawing by Number, or null when no number is set.
        /// </summary>
        public override string ToString() => Number;
    }

    public partial class DrawingVersion
    {
        public int ID { get; set; }
        /// <summary>
        /// Non-nullable, so every version belongs to a drawing; under EF6's default conventions it
        /// is deleted with the drawing, and its changes and sending rows go with it through their
        /// own required keys.
        /// </summary>
        public int DrawingID { get; set; }
        public virtual Drawing Drawing { get; set; }
        public string Name { get; set; }
        public string Index { get; set; }
        public string Description { get; set; }
        public string Comment { get; set; }
        public string DrawnBy { get; set; }
        public DateTime? DateDrawn { get; set; }
        public string ApprovedBy { get; set; }
        public DateTime? DateApproved { get; set; }
        public DateTime? Received { get; set; }
        public bool Locked { get; set; }
        /// <summary>
        /// The version has its own phase and state keys, stored apart from the phase and state that
        /// the Drawing class also holds.
        /// </summary>
        public int? DesignPhaseID { get; set; }
        public virtual DesignPhase DesignPhase { get; set; }
        public int? DesignStateID { get; set; }
        public virtual DesignState DesignState { get; set; }
        public virtual ICollection<DrawingFile> Files { get; set; } = new HashSet<DrawingFile>();
        public virtual ICollection<DrawingChange> Changes { get; set; } = new HashSet<DrawingChange>();
        public virtual ICollection<SendingDrawing> SendingDrawings { get; set; } = new HashSet<SendingDrawing>();

        /// <summary>
        /// Shows the version by its Index, so a list of versions reads as a list of indexes.
        /// </summary>
        public override string ToString() => Index;
    }

    /// <summary>
    /// A file of a drawing version. Deleting a version deletes the file on the file server and leaves the row without
    /// its version (the reference is optional).
    /// </summary>
    public partial class DrawingFile : IFileAttachment
    {
        public int ID { get; set; }
        public int? DrawingVersionID { get; set; }
        public virtual DrawingVersion DrawingVersion { get; set; }
        public Guid? GUID { get; set; }
        public string FileName { get; set; }
        public DateTime? FileDate { get; set; }
        public int? FileSize { get; set; }
        public double? CRC { get; set; }
    }

    public partial class DrawingChange
    {
        public int ID { get; set; }
        /// <summary>
        /// A required key, so a change cannot exist without its version.
        /// </summary>
        public int DrawingVersionID { get; set; }
        public virtual DrawingVersion DrawingVersion { get; set; }
        public DateTime? ChangedOn { get; set; }
        public string Description { get; set; }
        public double? Effort { get; set; }
        public string Employee { get; set; }
    }

    public partial class DrawingHistoryItem
    {
        public int ID { get; set; }
        /// <summary>
        /// This is the required key of the drawing whose history this is; Drawing.History is the
        /// other end.
        /// </summary>
        public int DrawingID { get; set; }
        public virtual Drawing Drawing { get; set; }
        public DateTime? Date { get; set; }
        public string Employee { get; set; }
        public string Action { get; set; }
    }

    /// <summary>
    /// A transmittal of drawings: sent (OutgoingSendingItem) or received (IncomingSendingItem).
    /// </summary>
    public abstract partial class SendingItem
    {
        /// <summary>
        /// Because SendingItem is abstract it is never stored on its own; with EF6's default
        /// mapping both subclasses share one table and are told apart by a discriminator column.
        /// </summary>
        public int ID { get; set; }
        public int ProjectID { get; set; }
        /// <summary>
        /// SendingNumber is plain text, so the model neither generates nor checks the numbering.
        /// </summary>
        public string SendingNumber { get; set; }
        public string Medium { get; set; }
        public string SentBy { get; set; }
        public string SentTo { get; set; }
        public DateTime? SentOn { get; set; }
        public string Text { get; set; }
        /// <summary>
        /// These are the drawing versions in this transmittal; each row adds an amount, a format
        /// and a comment.
        /// </summary>
        public virtual ICollection<SendingDrawing> SendingDrawings { get; set; } = new HashSet<SendingDrawing>();
    }

    public partial class OutgoingSendingItem : SendingItem
    {
        /// <summary>
        /// Only outgoing items carry the response flag and receipt fields, while ResponseNeeded
        /// sits on the base class further down.
        /// </summary>
        public bool IsResponseNeeded { get; set; }
        public DateTime? ResponseReceived { get; set; }
        public string ResponseReceivedBy { get; set; }
    }

    public partial class IncomingSendingItem : SendingItem
    {
    }

    /// <summary>
    /// A drawing version sent in a transmittal; the navigation Drawing is the version.
    /// </summary>
    public partial class SendingDrawing
    {
        public int ID { get; set; }
        /// <summary>
        /// A required key to the transmittal, which EF pairs with SendingItem.SendingDrawings by
        /// name.
        /// </summary>
        public int SendingItemID { get; set; }
        public virtual SendingItem SendingItem { get; set; }
        public int DrawingVersionID { get; set; }
        public virtual DrawingVersion Drawing { get; set; }
        public int Amount { get; set; }
        public string Format { get; set; }
        public string Comment { get; set; }
    }

    internal class SendingDrawingConfiguration : EntityTypeConfiguration<SendingDrawing>
    {
        public SendingDrawingConfiguration()
        {
            // Ties the Drawing navigation, which holds a DrawingVersion, to DrawingVersionID and
            // to DrawingVersion.SendingDrawings, and makes it required; under EF6's default
            // conventions, deleting a version then deletes the rows that sent it.
            HasRequired(x => x.Drawing).WithMany(x => x.SendingDrawings).HasForeignKey(x => x.DrawingVersionID);
        }
    }

    public partial class Designer
    {
        public int ID { get; set; }
        /// <summary>
        /// Designers and the other catalogues below keep a ProjectID without a Project navigation,
        /// so each project has its own list and EF does not map the ID as a foreign key.
        /// </summary>
        public int ProjectID { get; set; }
        /// <summary>
        /// Optional company; when it is null, ToString returns null.
        /// </summary>
        public int? CompanyID { get; set; }
        public virtual Company Company { get; set; }
        public string Symbol { get; set; }

        /// <summary>
        /// Displays the designer by its company's name; the null-conditional operator makes a
        /// designer without a company yield null instead of throwing.
        /// </summary>
        public override string ToString() => Company?.Name;
    }

    public partial class DesignPhase
    {
        public int ID { get; set; }
        public int ProjectID { get; set; }
        public string Name { get; set; }
        public string Symbol { get; set; }
        /// <summary>
        /// Clone, below, copies this field with Name and Symbol but leaves ID and ProjectID at 0,
        /// so the copy is added as a new row; unless ProjectID is set before saving, it is saved as
        /// 0.
        /// </summary>
        public int Order { get; set; }

        /// <summary>A new item with this item's name, symbol and order, in no project.</summary>
        public DesignPhase Clone() => new DesignPhase { Name = Name, Symbol = Symbol, Order = Order };

        /// <summary>
        /// Catalogue entries are shown by Name, and the same holds for the states, kinds, types and
        /// custom attributes below.
        /// </summary>
        public override string ToString() => Name;
    }

    public partial class DesignState
    {
        public int ID { get; set; }
        public int ProjectID { get; set; }
        public string Name { get; set; }
        public string Symbol { get; set; }
        public int Order { get; set; }

        /// <summary>A new item with this item's name, symbol and order, in no project.</summary>
        public DesignState Clone() => new DesignState { Name = Name, Symbol = Symbol, Order = Order };

        public override string ToString() => Name;
    }

    public partial class DrawingKind
    {
        public int ID { get; set; }
        public int ProjectID { get; set; }
        public string Name { get; set; }
        public string Symbol { get; set; }
        public int Order { get; set; }

        /// <summary>A new item with this item's name, symbol and order, in no project.</summary>
        public DrawingKind Clone() => new DrawingKind { Name = Name, Symbol = Symbol, Order = Order };

        public override string ToString() => Name;
    }

    public partial class DrawingType
    {
        public int ID { get; set; }
        public int ProjectID { get; set; }
        public string Name { get; set; }
        public string Symbol { get; set; }
        public int Order { get; set; }

        /// <summary>A new item with this item's name, symbol and order, in no project.</summary>
        public DrawingType Clone() => new DrawingType { Name = Name, Symbol = Symbol, Order = Order };

        public override string ToString() => Name;
    }

    public partial class DrawingCustomAttribute
    {
        public int ID { get; set; }
        public int ProjectID { get; set; }
        public string Name { get; set; }
        public string Symbol { get; set; }
        public int Order { get; set; }

        /// <summary>A new item with this item's name, symbol and order, in no project.</summary>
        public DrawingCustomAttribute Clone() => new DrawingCustomAttribute { Name = Name, Symbol = Symbol, Order = Order };

        public override string ToString() => Name;
    }

    public partial class DesignPhaseTemplate
    {
        /// <summary>
        /// Templates carry the same name, symbol and order as the catalogue entries but no
        /// ProjectID, so they are not tied to any project.
        /// </summary>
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

    public partial class Drawing
    {
        /// <summary>
        /// In this second part of Drawing, Project uses the ProjectID above, while DesignPhase and
        /// DesignState have no ID properties, so EF keeps their keys in columns it names itself,
        /// separate from the version's DesignPhaseID and DesignStateID.
        /// </summary>
        public virtual Project Project { get; set; }
        public virtual DesignPhase DesignPhase { get; set; }
        public virtual DesignState DesignState { get; set; }
        /// <summary>When the drawing came in.</summary>
        public DateTime? Received { get; set; }
    }

    public abstract partial class SendingItem
    {
        /// <summary>
        /// Because it is on the base class, incoming transmittals also map a column for this date,
        /// although IsResponseNeeded exists only on outgoing ones.
        /// </summary>
        public DateTime? ResponseNeeded { get; set; }
    }
}
