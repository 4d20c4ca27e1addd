/*
 * Drawings: their attachments.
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
        public virtual DbSet<Designer> Designers { get; set; }
        public virtual DbSet<DrawingCustomAttribute> DrawingCustomAttributes { get; set; }
        public virtual DbSet<DesignPhase> DesignPhases { get; set; }
        public virtual DbSet<DesignState> DesignStates { get; set; }
        public virtual DbSet<DrawingKind> DrawingKinds { get; set; }
        public virtual DbSet<DrawingType> DrawingTypes { get; set; }
    }

    public partial class DrawingAttachment : IGeneralFileAttachment
    {
        public int ID { get; set; }
        public Guid? GUID { get; set; }
    }

    public partial class Drawing
    {
        public int ID { get; set; }
        public virtual WBSItem WBSItem { get; set; }
        public virtual ICollection<DrawingVersion> Versions { get; set; } = new HashSet<DrawingVersion>();
    }

    public partial class DrawingVersion
    {
        public int ID { get; set; }
    }

    public partial class Designer
    {
        public int ID { get; set; }
        public int ProjectID { get; set; }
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

    public partial class DesignPhase
    {
        public int ID { get; set; }
        public int ProjectID { get; set; }
        public string Name { get; set; }
        public string Symbol { get; set; }
        public int Order { get; set; }

        /// <summary>A new item with this item's name, symbol and order, in no project.</summary>
        public DesignPhase Clone() => new DesignPhase { Name = Name, Symbol = Symbol, Order = Order };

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
}
