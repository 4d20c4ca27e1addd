/*
 * Feeds concrete placement, delivery slip and concrete test data into a FastReport report.
 * RegisterData chooses one registration path from the report's data type, turns the model objects
 * into report DTOs with DummyHelper.GetDummy and registers them, then registers the reference
 * class lists from ConcreteData.Instance. The manager loads placement and delivery slip details
 * before they are converted; test data is converted as supplied.
 */
using TALDAREN.Controllers.Reports;
using TALDAREN.Model;
using ES.WPF;
using System.Collections.Generic;
using DummyHelper = TALDAREN.Controllers.Reports.DTO.DummyHelper;

namespace TALDAREN.Controllers.ConcreteReports
{
    public class ConcreteReportsReportController : ReportControllerBase
    {
        private readonly ConcretePlacement currentConcretePlacement;
        /// <summary>
        /// May be null, as may the two lists below; only the branch for the matching report type
        /// reads a list, so a null list fails only when that type is requested.
        /// </summary>
        private readonly List<ConcretePlacement> concretePlacements;
        private readonly List<ConcreteDeliverySlip> deliverySlips;
        private readonly List<ConcreteTest> concreteTests;
        private readonly ConcreteReportsController manager;
        
        public ConcreteReportsReportController(ConcreteReportsController manager, ConcretePlacement currentConcretePlacement, List<ConcretePlacement> concretePlacements = null, List<ConcreteDeliverySlip> deliverySlips = null, List<ConcreteTest> concreteTests = null, params IUserControlFilter[] filters) : base(filters)
        {
            this.manager = manager;
            this.currentConcretePlacement = currentConcretePlacement;
            this.concretePlacements = concretePlacements;
            this.deliverySlips = deliverySlips;
            this.concreteTests = concreteTests;

        }
        /// <summary>
        /// Leaves manager and every list null, so RegisterData on such an instance can only get
        /// through when the data type matches none of the four branches and only the reference data
        /// is registered.
        /// </summary>
        public ConcreteReportsReportController() : base(null) { }


        /// <summary>
        /// Builds a new array on each access.
        /// </summary>
        public override ReportDataType[] ReportTypes => new[] { ReportDataType.ConcreteVerificationReport, ReportDataType.ConcreteVerificationReportsCollection, ReportDataType.DeliverySlipVerificationReportsCollection, ReportDataType.ConcreteTestVerificationReportsCollections };

        public override bool ProjectLogoRequired(ReportDataType dataType) => true;

        public override void RegisterData(Model.Report report, FastReport.Report fastReport)
        {
            // A type that matches none of the branches registers nothing here and falls through to
            // the reference data alone.
            ReportDataType dataType = TALDAREN.Controllers.Reports.ReportsHelper.GetReportDataType(report);          
            if (dataType == ReportDataType.ConcreteVerificationReport)
            {
                RegisterConcretePlacement(report, fastReport);
            }
            else if (dataType == ReportDataType.ConcreteVerificationReportsCollection) {
                RegisterConcretePlacements(report, fastReport);
            }
            else if (dataType == ReportDataType.DeliverySlipVerificationReportsCollection) {
                RegisterDeliverySlips(report, fastReport);
            }
            else if (dataType == ReportDataType.ConcreteTestVerificationReportsCollections)
            {
                RegisterConcreteTests(report, fastReport);
            }
            RegisterConcreteData(report, fastReport);
        }

        private void RegisterConcretePlacement(Model.Report report, FastReport.Report fastReport)
        {
            // Wraps the single placement in a list so the batch detail loader can be reused;
            // details must be loaded before GetDummy copies them into the DTO.
            manager.LoadConcretePlacementDetails(new List<ConcretePlacement>() { currentConcretePlacement });
            // Registered as a single item, without Filters, unlike the collection paths.
            RegisterItem(report, fastReport, DummyHelper.GetDummy(currentConcretePlacement));
        }


        private void RegisterConcretePlacements(Model.Report report, FastReport.Report fastReport)
        {
            List<Reports.DTO.ConcretePlacement> data = new List<Reports.DTO.ConcretePlacement>();
            OnProgressStart();
            manager.LoadConcretePlacementDetails(concretePlacements);
            for (int i = 0; i < concretePlacements.Count; i++)
            {
                // Every 25th item (i = 0, 25, 50, …) pumps pending UI messages so the progress
                // display can repaint during a long loop.
                if (i % 25 == 0)
                    ApplicationHelper.DoEvents();
                ConcretePlacement cp = concretePlacements[i];

                data.Add(DummyHelper.GetDummy(cp));
                // Progress is computed before the item counts as done: with 4 items it reports 0,
                // 25, 50 and 75, and OnProgressEnd closes it. An empty list skips the loop, so the
                // division never runs.
                OnProgress(i * 100d / concretePlacements.Count);
            }
            OnProgressEnd();
            // Filters from the base constructor are applied to the whole collection.
            RegisterItems(report, fastReport, data, Filters);
        }

        private void RegisterDeliverySlips(Model.Report report, FastReport.Report fastReport)
        {
            List<Reports.DTO.ConcreteDeliverySlip> data = new List<Reports.DTO.ConcreteDeliverySlip>();
            OnProgressStart();
            // Details are loaded for all slips up front, before any is converted.
            manager.LoadDeliverySlipDetails(deliverySlips);
            for (int i = 0; i < deliverySlips.Count; i++)
            {
                if (i % 25 == 0)
                    ApplicationHelper.DoEvents();
                ConcreteDeliverySlip deliverySlip = deliverySlips[i];

                data.Add(DummyHelper.GetDummy(deliverySlip));
                OnProgress(i * 100d / deliverySlips.Count);
            }
            OnProgressEnd();
            RegisterItems(report, fastReport, data, Filters);
        }
        private void RegisterConcreteTests(Model.Report report, FastReport.Report fastReport)
        {
            List<Reports.DTO.ConcreteTest> data = new List<Reports.DTO.ConcreteTest>();
            // No detail load is made for tests, unlike the placement and slip paths.
            OnProgressStart();
            for (int i = 0; i < concreteTests.Count; i++)
            {
                if (i % 25 == 0)
                    ApplicationHelper.DoEvents();
                ConcreteTest concreteTest = concreteTests[i];

                data.Add(DummyHelper.GetDummy(concreteTest));
                OnProgress(i * 100d / concreteTests.Count);
            }
            OnProgressEnd();
            RegisterItems(report, fastReport, data, Filters);
        }
        /// <summary>
        /// Static and reads the shared ConcreteData instance, so the same class lists are added to
        /// every report this controller fills.
        /// </summary>
        private static void RegisterConcreteData(Model.Report report, FastReport.Report fastReport)
        {
            ConcreteData cd = ConcreteData.Instance;
            RegisterItems(report, fastReport, cd.ChlorideClasses);
            RegisterItems(report, fastReport, cd.ConsistencyClasses);
            RegisterItems(report, fastReport, cd.ExpositionCategories);
            RegisterItems(report, fastReport, cd.ExpositionClasses);
            RegisterItems(report, fastReport, cd.MoistureClasses);
            RegisterItems(report, fastReport, cd.PerformanceClasses);
            RegisterItems(report, fastReport, cd.RawDensityClasses);
            RegisterItems(report, fastReport, cd.StrengthClasses);
            RegisterItems(report, fastReport, cd.StrengthDevelopments);
        }
    }
}
