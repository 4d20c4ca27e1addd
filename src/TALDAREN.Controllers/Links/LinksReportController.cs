/*
 * Builds the single "All" links report: every supplied link becomes a report DTO, and the list is
 * registered with the FastReport report together with the filters, while progress is raised and
 * pending UI events are processed during the loop.
 */
using TALDAREN.Controllers.Reports;
using TALDAREN.Model;
using BELVOVEX.WPF;
using System;
using System.Collections.Generic;

namespace TALDAREN.Controllers.Links
{
    using DTO = TALDAREN.Controllers.Reports.DTO;
    public class LinksReportController : ReportControllerBase
    {
        private readonly Link currentLink;
        private readonly List<Link> links;
        private readonly LinksController manager;

        /// <summary>
        /// Only one data type is offered, so RegisterData handles just this case.
        /// </summary>
        public override ReportDataType[] ReportTypes { get { return new ReportDataType[1] { ReportDataType.All }; } }

        public LinksReportController(LinksController manager, Link currentLink, List<Link> links, params IUserControlFilter[] filters)
            : base(filters)
        {
            this.manager = manager;
            this.currentLink = currentLink;
            this.links = links;
        }

        /// <summary>
        /// Constructor for getting report filters
        /// </summary>
        public LinksReportController()
            : base(null)
        {
        }

        public override void RegisterData(Report report, FastReport.Report fastReport)
        {
            // Any data type other than All registers nothing.
            switch (report.GetReportDataType())
            {
                case ReportDataType.All:
                    RegisterLinks(report, fastReport);
                    break;
            }
        }

        private void RegisterLinks(Report report, FastReport.Report fastReport)
        {
            List<DTO.Link> data = new List<DTO.Link>();
            OnProgressStart();
            for (int i = 0; i < links.Count; i++)
            {
                // Processes pending events once every 25 links (at indexes 0, 25, 50 and so on)
                // rather than on every iteration.
                if (i % 25 == 0)
                {
                    ApplicationHelper.DoEvents();
                }
                Link link = links[i];

                data.Add(DTO.DummyHelper.GetDummy(link));
                // Progress is the share of links processed before this one: with 4 links it
                // reports 0, 25, 50 and 75, and OnProgressEnd follows the loop.
                OnProgress(i * 100.0 / links.Count);
            }
            OnProgressEnd();
            RegisterItems(report, fastReport, data, Filters);
        }
    }
}
