using System.Collections.Generic;
using TALDAREN.Controllers.Reports;
using TALDAREN.Controllers.Reports.DTO;
using TALDAREN.Model;
using TALDAREN.ResX;
using ES.WPF;
using System;
using Opportunity = TALDAREN.Model.Opportunity;
using Report = TALDAREN.Model.Report;

namespace TALDAREN.Controllers.Acquisition
{
    /// <summary>
    /// The report controller for acquisitions
    /// </summary>
    public class AcquisitionReportController : ReportControllerBase
    {
        #region Fields

        /// <summary>
        /// The current item
        /// </summary>
        private readonly Opportunity currentOpportunity;

        /// <summary>
        /// The entire list
        /// </summary>
        private readonly List<Opportunity> opportunities;

        /// <summary>
        /// The manager
        /// </summary>
        private readonly AcquisitionController manager;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AcquisitionReportController"/> class.
        /// </summary>
        /// <param name="manager">The manager.</param>
        /// <param name="currentOpportunity">The current item.</param>
        /// <param name="opportunities">The opportunities.</param>
        /// <param name="filters">The filters.</param>
        public AcquisitionReportController(AcquisitionController manager, Opportunity currentOpportunity, List<Opportunity> opportunities, params IUserControlFilter[] filters)
            : base(filters)
        {
            this.manager = manager;
            this.currentOpportunity = currentOpportunity;
            this.opportunities = opportunities;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AcquisitionReportController"/> class.
        /// </summary>
        public AcquisitionReportController()
            : base(null)
        { }

        #endregion

        #region Properties

        /// <summary>
        /// The report types supported by the data module
        /// </summary>
        public override ReportDataType[] ReportTypes =>
            new[]
            {
                ReportDataType.Overview,
                ReportDataType.OpportunityDaysOverview,
                ReportDataType.OpportunityOverview
            };

        #endregion

        #region Helpers

        /// <summary>
        /// Registers the dataSource in the FastReport Object.
        /// </summary>
        /// <param name="report">The report.</param>
        /// <param name="fastReport">The fast report.</param>
        public override void RegisterData(Report report, FastReport.Report fastReport)
        {
            if (report.GetReportDataType() == ReportDataType.OpportunityOverview)
                RegisterOpportunity(report, fastReport);
            if (report.GetReportDataType() == ReportDataType.Overview)
                RegisterOpportunities(report, fastReport);
            if (report.GetReportDataType() == ReportDataType.OpportunityDaysOverview)
                RegisterOpportunityItems(report, fastReport);
        }

        /// <summary>
        /// Registers the opportunity.
        /// </summary>
        /// <param name="report">The report.</param>
        /// <param name="fastReport">The fast report.</param>
        private void RegisterOpportunity(Report report, FastReport.Report fastReport)
        {
            // make sure there is a selected item
            if (currentOpportunity is null)
            {
                OnMessage(TALDAREN.ResX.TALDAREN.MessageNoItemSelectedError);
                return;
            }

            // only if the user has right for region
            if (manager.CanPrint(currentOpportunity.Region))
            {
                manager.LoadOpportunityDetails(new List<Opportunity> { currentOpportunity });
                RegisterItem(report, fastReport, DummyHelper.GetDummy(currentOpportunity, report.CultureInfo));
            }
        }

        /// <summary>
        /// Registers the opportunities.
        /// </summary>
        /// <param name="report">The report.</param>
        /// <param name="fastReport">The fast report.</param>
        private void RegisterOpportunities(Report report, FastReport.Report fastReport)
        {
            // report items
            var items = new List<Reports.DTO.Opportunity>();

            OnProgressStart();

            manager.LoadOpportunityDetails(opportunities);

            for (var i = 0; i < opportunities.Count; i++)
            {
                var opp = opportunities[i];

                // test periodically
                if (i % 25 == 0)
                    ApplicationHelper.DoEvents();

                // only add if the user is allowed to print this type
                if (manager.CanPrint(opp.Region))
                    items.Add(DummyHelper.GetDummy(opp, report.CultureInfo));

                OnProgress(i * 100 / (double)opportunities.Count);
            }

            OnProgressEnd();

            RegisterItems(report, fastReport, items, Filters);
        }

        /// <summary>
        /// Registers the opportunity items.
        /// </summary>
        /// <param name="report">The report.</param>
        /// <param name="fastReport">The fast report.</param>
        private void RegisterOpportunityItems(Report report, FastReport.Report fastReport)
        {
            var items = new List<OpportunityDateItem>();

            OnProgressStart();

            manager.LoadOpportunityDetails(opportunities);

            for (var i = 0; i < opportunities.Count; i++)
            {
                var opp = opportunities[i];

                // test periodically
                if (i % 25 == 0)
                    ApplicationHelper.DoEvents();

                if (manager.CanPrint(opp.Region))
                {
                    foreach (var oppItem in opp.Items)
                        items.Add(DummyHelper.GetDummy(oppItem, report.CultureInfo));
                }

                OnProgress(i * 100 / (double)opportunities.Count);
            }

            OnProgressEnd();

            RegisterItems(report, fastReport, items);
        }

        #endregion
    }
}
