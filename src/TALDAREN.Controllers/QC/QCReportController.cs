/*
 * Chooses how quality-check data reaches a FastReport report by the report's data type. The
 * checklist and matrix types register one object built from the current list, while the single
 * type registers one object per check. The constructor supplies the manager, list and checks that
 * these paths share; the parameterless constructor leaves all three fields null. The single path
 * also raises progress start, progress and end notifications while it builds its objects.
 */
using TALDAREN.Controllers.Reports;
using TALDAREN.Controllers.Reports.DTO;
using TALDAREN.Model;
using ES.WPF;
using System.Collections.Generic;

namespace TALDAREN.Controllers.QC
{
    public class QCReportController : ReportControllerBase
    {
        /// <summary>
        /// List of checks for report, filled by database manager on demand.
        /// </summary>
        private readonly List<Model.QCItem> items;

        /// <summary>
        /// Current manager.
        /// </summary>
        private readonly QCController manager;
        
        /// <summary>
        /// Current quality check list.
        /// </summary>
        private readonly Model.QCList currentList;

        public QCReportController(QCController manager, Model.QCList currentList, List<Model.QCItem> items, params IUserControlFilter[] filters) : base(filters)
        {
            this.manager = manager;
            this.items = items;
            this.currentList = currentList;
        }

        public QCReportController() : base(null)
        {
        }

        public override ReportDataType[] ReportTypes =>
            new[]
            {
                ReportDataType.single, 
                ReportDataType.qclist,
                ReportDataType.matrix
            };

        public override bool ProjectLogoRequired(ReportDataType dataType)
        {
            return true;
        }

        /// <summary>
        /// Checklist and matrix reports each register one object built from the whole list, while
        /// the single type registers a collection with one entry per check.
        /// </summary>
        public override bool IsSingleItemDataType(ReportDataType dataType)
        {
            return dataType == ReportDataType.qclist || dataType == ReportDataType.matrix;
        }

        /// <summary>
        /// Each type is tested separately, so a data type outside these three registers nothing.
        /// </summary>
        public override void RegisterData(Report report, FastReport.Report fastReport)
        {
            if (ReportsHelper.GetReportDataType(report) == ReportDataType.qclist)
            {
                RegisterList(report, fastReport);
            }
            
            if (ReportsHelper.GetReportDataType(report) == ReportDataType.matrix)
            {
                RegisterMatrixTable(report, fastReport);
            }

            if (ReportsHelper.GetReportDataType(report) == ReportDataType.single)
            {
                RegisterItems(report, fastReport);
            }
        }

        private void RegisterList(Report report, FastReport.Report fastReport)
        {
            var list = currentList;
            // A missing list becomes an empty one with no details loaded; an existing list gets
            // its details loaded into it before conversion.
            if (list == null)
                list = new Model.QCList();
            else
                manager.LoadQCListDetails(list);

            RegisterItem(report, fastReport, DummyHelper.GetDummy(list, manager));
        }
        
        private void RegisterMatrixTable(Report report, FastReport.Report fastReport)
        {
            var list = currentList;
            if (list == null)
                list = new Model.QCList();
            else
                manager.LoadQCListDetails(list);

            // Unlike the checklist path, the matrix conversion is given only the list and not the
            // manager.
            RegisterItem(report, fastReport, DummyHelper.GetDummy(list));
        }
        
        private void RegisterItems(Report report, FastReport.Report fastReport)
        {
            var dummies = new List<Reports.DTO.QCItem>();
            OnProgressStart();

            // Details for every check are loaded in one call before the loop converts them.
            manager.LoadQCItemDetails(items);

            for (int i = 0; i < items.Count; i++)
            {
                // Pumps pending UI events on every 25th check (indexes 0, 25, 50 and so on) so the
                // window keeps responding during a long loop.
                if (i%25 == 0)
                    ApplicationHelper.DoEvents();
                var item = items[i];

                dummies.Add(DummyHelper.GetDummy(item, manager));
                // Progress is taken before the count advances, so four checks report 0, 25, 50 and
                // 75; 100 is never sent here. An empty list skips the loop, so there is no
                // division by zero.
                OnProgress(i * 100d / items.Count);
            }

            OnProgressEnd();

            RegisterItems(report, fastReport, dummies, Filters);
        }
    }
}
