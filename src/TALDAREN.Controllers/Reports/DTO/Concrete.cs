/*
 * Describes concrete placements for reports: where and when concrete was placed, which mix was
 * ordered, and the delivery slips of the trucks that brought it. A ConcretePlacement points to one
 * Concrete mix and lists its ConcreteDeliverySlip rows. Each slip in turn lists the additives,
 * admixtures, aggregates, water and cements of its load. The types are plain properties with no
 * logic. Class values such as the moisture or exposure class on the placement, the mix and a slip
 * are therefore kept separately, and nothing checks that they agree.
 */
using System;
using System.Collections.Generic;

namespace TALDAREN.Controllers.Reports.DTO
{
    public class ConcretePlacement
    {
		/// <summary>
		/// Concrete is null until assigned, so reading the mix data of a placement needs a null
		/// check.
		/// </summary>
		public Concrete Concrete { get; set; }
		public string ConstructionElement { get; set; }
		public List<ConcreteDeliverySlip> DeliverySlips { get; } = new List<ConcreteDeliverySlip>();
		public string ExposureClass { get; set; }
		public string Location { get; set; }
		public string MoistureClass { get; set; }
        public DateTime? Date { get; set; }
		public DateTime? PlacementStart { get; set; }
		public DateTime? PlacementEnd { get; set; }
		/// <summary>
		/// OrderQuantity and Quantity are non-nullable doubles and read 0 when unset. The
		/// placement's Quantity is not summed from its delivery slips here.
		/// </summary>
		public double OrderQuantity { get; set; }

		public double Quantity { get; set; }

        public List<ConcreteTest> Tests { get; } = new List<ConcreteTest>();

        public string WBSItem { get; set; }
    }

    public class Concrete
    {
        public string Additives { get; set; }
        public string Admixtures { get; set; }

        public string AggregateKind { get; set; }
        public string CementKind { get; set; }

        public string ChlorideClass { get; set; }

        /// <summary>
        /// Supplier is a CompanyAddress reference that stays null unless assigned. The delivery
        /// slip has its own Supplier, which is not linked to this one.
        /// </summary>
        public CompanyAddress Supplier { get; set; }

        public string ConcreteKind { get; set; }
        public string ConcreteNumberSite { get; set; }

        public string ConsistencyClass { get; set; }
        public string ExpositionClass { get; set; }

        public string FieldOfApplication { get; set; }
        public string FreshConcreteTemperature { get; set; }
        /// <summary>
        /// Maximum grain size is a nullable int here, while the delivery slip holds
        /// NominalMaximumGrainSize as text, so the two cannot be compared without parsing.
        /// </summary>
        public int? MaxGrainSize { get; set; }

        public string ModulusOfElasticity { get; set; }
        public string MoistureClass { get; set; }
        public string MonitoringClass { get; set; }
        public string Number { get; set; }
        public string OtherTechnicalRequirements { get; set; }

        public string PerformanceClass { get; set; }
        public string RawDensityClass { get; set; }
        public int? RawDensityTargetHeavyConcrete { get; set; }
        public string ReqFrostResistance { get; set; }
        public string SplittingTensileStrength { get; set; }
        public string StrengthClass { get; set; }

        public string StrengthDevelopment { get; set; }
        public string TemperatureDevelopment { get; set; }
        public string TensileStrength { get; set; }
        public string TestAge { get; set; }
        public string WaterPenetrationResistance { get; set; }
    }

    public class ConcreteDeliverySlip
    {
		public DateTime? ArrivalAtSite { get; set; }
        public string CertificationBody { get; set; }
        public double? ChlorideContent { get; set; }
        public string ConcreteFactory { get; set; }
        public string AddedWaterPlanned { get; set; }
        public string ConcreteType { get; set; }
        /// <summary>
        /// Delay, DeliveredQuantity and DeliverySlipQuantity are non-nullable doubles that read 0
        /// when not given, so a zero here cannot be told apart from a missing value.
        /// </summary>
        public double Delay { get; set; }
        public double DeliveredQuantity { get; set; }
        public DateTime? DeliveryDate { get; set; }
        public string AddedWaterExtra { get; set; }
        public double DeliverySlipQuantity { get; set; }

        public bool AddedLater { get; set; }
		public DateTime? DepartureAtPlant { get; set; }
		public double? Distance { get; set; }
		public string ExpositionClass { get; set; }
		public DateTime? Loading { get; set; }
		public double? MaxWaterCementRatio { get; set; }
		public string MoistureClass { get; set; }
		public string NominalMaximumGrainSize { get; set; }
		public string OrderNumber { get; set; }
		public string PressureStrengthClass { get; set; }
		public string RawDensityClass { get; set; }
		/// <summary>
		/// RemainingQuantity is stored as given and is not computed from the delivered and slip
		/// quantities in this class.
		/// </summary>
		public double RemainingQuantity { get; set; }
        public string SlipNumber { get; set; }
        public string StrengthDevelopment { get; set; }
        public string TargetConsistencyClass { get; set; }
        public string TestAge { get; set; }
        public string TruckDriver { get; set; }
		public string TruckLicensePlate { get; set; }
		public string TruckNumber { get; set; }
        public DateTime? UnloadingStarted { get; set; }
        public DateTime? UnloadingFinished { get; set; }

        /// <summary>
        /// The AddedAdmixture fields describe a single added admixture as one set of values,
        /// separate from the Admixtures list below.
        /// </summary>
        public string AddedAdmixtureDescription { get; set; }
        public string AddedAdmixtureDosing { get; set; }
        public string AddedAdmixtureLocation { get; set; }
        public double? AddedAdmixtureMax { get; set; }
        public double? AddedAdmixtureQuantity { get; set; }
        public string AddedAdmixtureResponsible { get; set; }
        public DateTime? AddedAdmixtureTime { get; set; }
        public string AddedAdmixtureType { get; set; }
        public CompanyAddress Supplier { get; set; }

        public string Usage { get; set; }
        public string UsagePeriod { get; set; }
        /// <summary>
        /// The mix component lists are created with each slip and have no setters. Every entry
        /// holds a description and a nullable Quantity, which stays null when no amount was
        /// recorded.
        /// </summary>
        public List<ConcreteAdditive> Additives { get; } = new List<ConcreteAdditive>();
        public List<ConcreteAdmixture> Admixtures { get; } = new List<ConcreteAdmixture>();
        public List<ConcreteAggregate> Aggregates { get; } = new List<ConcreteAggregate>();
        public List<ConcreteWater> Waters { get; } = new List<ConcreteWater>();
        public List<ConcreteCement> Cements { get; } = new List<ConcreteCement>();
        public double? ConcreteTemperature { get; set; }
    }

    public class ConcreteAdditive
    {
        public string Description { get; set; }
		public string Info { get; set; }

		public string Producer { get; set; }

		public double? Quantity { get; set; }
    }

    public class ConcreteAdmixture
    {
        public string Description { get; set; }
		public string Info { get; set; }

		public string Producer { get; set; }

		public double? Quantity { get; set; }
    }

	public class ConcreteAggregate
    {
		public string Description { get; set; }
		public string Info { get; set; }

		public double? Quantity { get; set; }
    }

    public class ConcreteWater
    {
		public string Description { get; set; }

		public double? Quantity { get; set; }
	}

    public class ConcreteCement
    {
        public string Description { get; set; }
		public string Info { get; set; }

		public double? Quantity { get; set; }
    }

    public class ConcreteTest
    {
    }
}
