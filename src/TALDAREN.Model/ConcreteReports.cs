/*
 * Concrete reports: the concretes of the suppliers (the register, ProjectID null) and of a project, the placements of
 * a project with their delivery slips (a slip can be shared by placements, by percent), the components delivered and
 * the tests taken.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;

namespace TALDAREN.Model
{
    public partial class TALDARENContext
    {
        /// <summary>
        /// These sets add the concrete tables to the Entity Framework 6 context, which is partial
        /// so each area's file can add its own sets; the placement-to-slip links get a set of their
        /// own because each link carries data.
        /// </summary>
        public virtual DbSet<Concrete> Concretes { get; set; }
        public virtual DbSet<ConcretePlacement> ConcretePlacements { get; set; }
        public virtual DbSet<ConcreteDeliverySlip> ConcreteDeliverySlips { get; set; }
        public virtual DbSet<ConcretePlacementDeliverySlip> ConcretePlacementDeliverySlips { get; set; }
        public virtual DbSet<ConcreteTest> ConcreteTests { get; set; }
        public virtual DbSet<ConcreteAdditive> ConcreteAdditives { get; set; }
        public virtual DbSet<ConcreteAdmixture> ConcreteAdmixtures { get; set; }
        public virtual DbSet<ConcreteAggregate> ConcreteAggregates { get; set; }
        public virtual DbSet<ConcreteCement> ConcreteCements { get; set; }
        public virtual DbSet<ConcreteWater> ConcreteWaters { get; set; }
    }

    public partial class Concrete
    {
        public int ID { get; set; }
        /// <summary>The project, or null for the suppliers' register.</summary>
        public int? ProjectID { get; set; }
        /// <summary>
        /// CompanyID and Company form one relationship by Entity Framework naming convention;
        /// CompanyID is a non-nullable int, so every concrete must have a company.
        /// </summary>
        public int CompanyID { get; set; }
        public virtual Company Company { get; set; }
        public string Number { get; set; }
        /// <summary>The name of a ConcreteSpecification value.</summary>
        public string ConcreteSpecification { get; set; }
        /// <summary>
        /// The class fields are plain text rather than ConcreteClass objects; nothing in this type
        /// ties them to the names in ConcreteData.
        /// </summary>
        public string ConcreteKind { get; set; }
        public string StrengthClass { get; set; }
        public string ExpositionClass { get; set; }
        public string MoistureClass { get; set; }
        public string ConsistencyClass { get; set; }
        public string ChlorideClass { get; set; }
        public string RawDensityClass { get; set; }
        public int? RawDensityTargetHeavyConcrete { get; set; }
        public string StrengthDevelopment { get; set; }
        public string PerformanceClass { get; set; }
        public string MonitoringClass { get; set; }
        public int? MaxGrainSize { get; set; }
        public string TestAge { get; set; }
        public string CementKind { get; set; }
        public string AggregateKind { get; set; }
        public string Additives { get; set; }
        public string Admixtures { get; set; }
        public string FieldOfApplication { get; set; }
        public string FreshConcreteTemperature { get; set; }
        public string TemperatureDevelopment { get; set; }
        public string ModulusOfElasticity { get; set; }
        public string TensileStrength { get; set; }
        public string SplittingTensileStrength { get; set; }
        public string ReqFrostResistance { get; set; }
        public string WaterPenetrationResistance { get; set; }
        public string OtherTechnicalRequirements { get; set; }

        /// <summary>
        /// Returns null when Number is unset.
        /// </summary>
        public override string ToString() => Number;
    }

    public partial class ConcretePlacement
    {
        public int ID { get; set; }
        public int ProjectID { get; set; }
        /// <summary>
        /// Required, unlike PlacementStart and PlacementEnd, which may stay null.
        /// </summary>
        public DateTime PlacementDate { get; set; }
        public string ConstructionElement { get; set; }
        /// <summary>
        /// There is no ConcreteID property beside it, so Entity Framework keeps the foreign key as
        /// a column it names itself; the same holds for every navigation here without an ID field.
        /// Being virtual lets Entity Framework load it lazily when lazy loading is enabled.
        /// </summary>
        public virtual Concrete Concrete { get; set; }
        /// <summary>
        /// Placements reach their slips through ConcretePlacementDeliverySlip rows rather than a
        /// plain many-to-many link, since each link carries its Percent. The collections start as
        /// empty HashSets so rows can be added to a new placement before it is saved.
        /// </summary>
        public virtual ICollection<ConcretePlacementDeliverySlip> DeliverySlips { get; set; } = new HashSet<ConcretePlacementDeliverySlip>();
        public virtual ICollection<ConcreteCuring> Curings { get; set; } = new HashSet<ConcreteCuring>();
        public virtual ICollection<ConcreteTest> Tests { get; set; } = new HashSet<ConcreteTest>();
    }

    public partial class ConcreteCuring
    {
        public int ID { get; set; }
    }

    public partial class ConcreteDeliverySlip
    {
        public int ID { get; set; }
        public int ProjectID { get; set; }
        public string SlipNumber { get; set; }
        public virtual Company Supplier { get; set; }
        public DateTime? DeliveryDate { get; set; }
        public DateTime? UnloadingStarted { get; set; }
        public DateTime? UnloadingFinished { get; set; }
        public double? DeliverySlipQuantity { get; set; }
        public double? ConcreteTemperature { get; set; }
        public string ConcreteType { get; set; }
        /// <summary>The name of a ConcreteSpecification value.</summary>
        public string ConcreteSpecification { get; set; }
        public string PressureStrengthClass { get; set; }
        public string TargetConsistencyClass { get; set; }
        public string ExpositionClass { get; set; }
        public string MoistureClass { get; set; }
        public string RawDensityClass { get; set; }
        public string StrengthDevelopment { get; set; }
        public string NominalMaximumGrainSize { get; set; }
        public string TestAge { get; set; }
        /// <summary>The largest chloride content allowed by the concrete's chloride class (ConcreteData.ChlorideClasses).</summary>
        public double? ChlorideContent { get; set; }
        /// <summary>
        /// The other side of the placement links. This and the collections below each pair with a
        /// single DeliverySlip navigation on the other type, which Entity Framework reads as one
        /// slip to many rows.
        /// </summary>
        public virtual ICollection<ConcretePlacementDeliverySlip> Placements { get; set; } = new HashSet<ConcretePlacementDeliverySlip>();
        public virtual ICollection<ConcreteTest> Tests { get; set; } = new HashSet<ConcreteTest>();
        public virtual ICollection<ConcreteAdditive> Additives { get; set; } = new HashSet<ConcreteAdditive>();
        public virtual ICollection<ConcreteAdmixture> Admixtures { get; set; } = new HashSet<ConcreteAdmixture>();
        public virtual ICollection<ConcreteAggregate> Aggregates { get; set; } = new HashSet<ConcreteAggregate>();
        public virtual ICollection<ConcreteCement> Cements { get; set; } = new HashSet<ConcreteCement>();
        public virtual ICollection<ConcreteWater> Waters { get; set; } = new HashSet<ConcreteWater>();
    }

    /// <summary>
    /// The share (Percent, 0..1) of a delivery slip's concrete placed in a placement.
    /// </summary>
    public partial class ConcretePlacementDeliverySlip
    {
        public int ID { get; set; }
        public virtual ConcretePlacement Placement { get; set; }
        public virtual ConcreteDeliverySlip DeliverySlip { get; set; }
        /// <summary>
        /// Stored per link: a slip of 8 m³ split 0.75 and 0.25 puts 6 m³ into one placement and 2
        /// m³ into the other. These types do not make the shares of one slip add up to 1.
        /// </summary>
        public double Percent { get; set; }
    }

    public partial class ConcreteTest
    {
        public int ID { get; set; }
        /// <summary>
        /// PlacementID and DeliverySlipID are both non-nullable ints, so a test cannot be saved
        /// without a placement and a slip; Entity Framework 6 treats such required relationships as
        /// cascading on delete by convention.
        /// </summary>
        public int PlacementID { get; set; }
        public virtual ConcretePlacement Placement { get; set; }
        public int DeliverySlipID { get; set; }
        public virtual ConcreteDeliverySlip DeliverySlip { get; set; }
        /// <summary>
        /// Nullable, so a test row can exist before its sample time is known.
        /// </summary>
        public DateTime? SampleTaken { get; set; }
    }

    public partial class ConcreteAdditive
    {
        public int ID { get; set; }
        public virtual ConcreteDeliverySlip DeliverySlip { get; set; }
        /// <summary>
        /// Free text; the component types differ only in which of Info, Producer and Quantity they
        /// add further down.
        /// </summary>
        public string Description { get; set; }
    }

    public partial class ConcreteAdmixture
    {
        public int ID { get; set; }
        public virtual ConcreteDeliverySlip DeliverySlip { get; set; }
        public string Description { get; set; }
    }

    public partial class ConcreteAggregate
    {
        public int ID { get; set; }
        public virtual ConcreteDeliverySlip DeliverySlip { get; set; }
        public string Description { get; set; }
    }

    public partial class ConcreteCement
    {
        public int ID { get; set; }
        public virtual ConcreteDeliverySlip DeliverySlip { get; set; }
        public string Description { get; set; }
    }

    public partial class ConcreteWater
    {
        public int ID { get; set; }
        public virtual ConcreteDeliverySlip DeliverySlip { get; set; }
        public string Description { get; set; }
    }

    /// <summary>
    /// A company's role in a project, e.g. supplier (ConcreteRegisterController.CopyConcreteToProject).
    /// </summary>
    public partial class ProjectCompany
    {
        public string Responsibility { get; set; }
    }

    public partial class Concrete
    {
        /// <summary>The concrete's number on the site.</summary>
        public string ConcreteNumberSite { get; set; }
    }

    public partial class ConcretePlacement
    {
        public string Location { get; set; }
        public string ExposureClass { get; set; }
        public string MoistureClass { get; set; }
        public DateTime? PlacementStart { get; set; }
        public DateTime? PlacementEnd { get; set; }
        /// <summary>Placed quantity in m³.</summary>
        public double Quantity { get; set; }
        /// <summary>
        /// Nullable, unlike Quantity, which reads 0 when never set.
        /// </summary>
        public double? OrderQuantity { get; set; }
        /// <summary>
        /// With no WBSItemID property beside it, the key column is managed by Entity Framework
        /// alone.
        /// </summary>
        public virtual WBSItem WBSItem { get; set; }
    }

    public partial class ConcreteDeliverySlip
    {
        public string OrderNumber { get; set; }
        public string ConcreteFactory { get; set; }
        public string CertificationBody { get; set; }
        public string Usage { get; set; }
        public string UsagePeriod { get; set; }
        public string TruckNumber { get; set; }
        public string TruckLicensePlate { get; set; }
        public string TruckDriver { get; set; }
        public double? Distance { get; set; }
        /// <summary>
        /// Loading, DepartureAtPlant and ArrivalAtSite are nullable times that can stay unset;
        /// Delay is stored on its own and is not derived from them here.
        /// </summary>
        public DateTime? Loading { get; set; }
        public DateTime? DepartureAtPlant { get; set; }
        public DateTime? ArrivalAtSite { get; set; }
        /// <summary>Minutes.</summary>
        public double? Delay { get; set; }
        public double? DeliveredQuantity { get; set; }
        public double? RemainingQuantity { get; set; }
        public double? MaxWaterCementRatio { get; set; }
        public string AddedWaterPlanned { get; set; }
        public string AddedWaterExtra { get; set; }
        /// <summary>
        /// A bool, so it reads false until set; the Added fields around it are all optional text,
        /// numbers or times.
        /// </summary>
        public bool AddedLater { get; set; }
        public string AddedAdmixtureType { get; set; }
        public string AddedAdmixtureDescription { get; set; }
        public string AddedAdmixtureDosing { get; set; }
        public double? AddedAdmixtureQuantity { get; set; }
        public double? AddedAdmixtureMax { get; set; }
        public DateTime? AddedAdmixtureTime { get; set; }
        public string AddedAdmixtureLocation { get; set; }
        public string AddedAdmixtureResponsible { get; set; }
    }

    public partial class ConcreteAdditive
    {
        public string Info { get; set; }
        public string Producer { get; set; }
        /// <summary>
        /// Quantity is nullable in every component type, so an unknown amount stays null rather
        /// than 0.
        /// </summary>
        public double? Quantity { get; set; }
    }

    public partial class ConcreteAdmixture
    {
        public string Info { get; set; }
        public string Producer { get; set; }
        public double? Quantity { get; set; }
    }

    public partial class ConcreteAggregate
    {
        public string Info { get; set; }
        public double? Quantity { get; set; }
    }

    public partial class ConcreteCement
    {
        public string Info { get; set; }
        public double? Quantity { get; set; }
    }

    public partial class ConcreteWater
    {
        /// <summary>
        /// Water carries no Info or Producer, only Description and Quantity.
        /// </summary>
        public double? Quantity { get; set; }
    }
}
