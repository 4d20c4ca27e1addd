/*
 * Acquisition: opportunities, their attachments, points of contact and lookup lists.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;

namespace TALDAREN.Model
{
    public partial class TALDARENContext
    {
        public virtual DbSet<OpportunityAttachment> OpportunityAttachments { get; set; }
        public virtual DbSet<Opportunity> Opportunities { get; set; }
        public virtual DbSet<OpportunityStatus> OpportunityStatuses { get; set; }
        public virtual DbSet<TenderType> TenderTypes { get; set; }
        public virtual DbSet<ContractType> ContractTypes { get; set; }
        public virtual DbSet<BuildingType> BuildingTypes { get; set; }
    }

    public partial class OpportunityAttachment : IFileAttachment
    {
        public int ID { get; set; }
        public Guid? GUID { get; set; }
        public string FileName { get; set; }
        public DateTime? FileDate { get; set; }
        public int? FileSize { get; set; }
        public double? CRC { get; set; }
    }

    public partial class Opportunity
    {
        public int ID { get; set; }
        public virtual Country Country { get; set; }
        public virtual Region Region { get; set; }
        public virtual OpportunityStatus Status { get; set; }
        public virtual TenderType TenderType { get; set; }
        public virtual ContractType ContractType { get; set; }
        public virtual ICollection<BuildingType> BuildingTypes { get; set; } = new HashSet<BuildingType>();
    }

    public partial class OpportunityContractingPointOfContact
    {
        public int ID { get; set; }
        public virtual Company Company { get; set; }
    }

    public partial class OpportunityTechnicalPointOfContact
    {
        public int ID { get; set; }
        public virtual Company Company { get; set; }
    }

    public partial class OpportunityStatus
    {
        public int ID { get; set; }
        public string NameDE { get; set; }
        public int Order { get; set; }
        public bool Locked { get; set; }
        public virtual ICollection<Opportunity> Opportunities { get; set; } = new HashSet<Opportunity>();

        public override string ToString() => NameDE;
    }

    public partial class TenderType
    {
        public int ID { get; set; }
        public string NameDE { get; set; }
        public int Order { get; set; }
        public bool Locked { get; set; }
        public virtual ICollection<Opportunity> Opportunities { get; set; } = new HashSet<Opportunity>();

        public override string ToString() => NameDE;
    }

    public partial class ContractType
    {
        public int ID { get; set; }
        public string NameDE { get; set; }
        public int Order { get; set; }
        public bool Locked { get; set; }
        public virtual ICollection<Opportunity> Opportunities { get; set; } = new HashSet<Opportunity>();

        public override string ToString() => NameDE;
    }

    public partial class BuildingType
    {
        public int ID { get; set; }
        public string NameDE { get; set; }
        public int Order { get; set; }
        public bool Locked { get; set; }
        public virtual ICollection<Opportunity> Opportunities { get; set; } = new HashSet<Opportunity>();

        public override string ToString() => NameDE;
    }
}
