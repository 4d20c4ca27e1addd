/*
 * Supplies data to FastReport for deficiency exports, turning the deficiency, list and causer
 * passed to the constructor into report DTOs through DummyHelper. RegisterData picks the path from
 * the report's data type. Each deficiency path first asks DeficienciesController to load
 * deficiency details, then builds the DTOs and hands them to the base class's RegisterItem or
 * RegisterItems. The list path reports progress and pumps UI events while it converts.
 */
using System.Collections.Generic;

using TALDAREN.Controllers.Reports;
using TALDAREN.Controllers.Reports.DTO;
using TALDAREN.Model;
using ES.WPF;
using Deficiency = TALDAREN.Model.Deficiency;
using Company = TALDAREN.Model.Company;
using Report = TALDAREN.Model.Report;

namespace TALDAREN.Controllers.Deficiencies
{
    /// <summary>
    /// Report controller for Deficiency(ies) export
    /// </summary>
    public class DeficienciesReportController : ReportControllerBase
    {
        /// <summary>
        /// Deficiencies Controller
        /// </summary>
        private readonly DeficienciesController _manager;

        /// <summary>
        /// Current Deflciency
        /// </summary>
        private readonly Deficiency _currentDeficiency;

        /// <summary>
        /// Current Deflciencies
        /// </summary>
        private readonly List<Deficiency> _deficiencies;

        /// <summary>
        /// Current causer.
        /// </summary>
        private readonly Company _currentCauser;

        /// <summary>
        /// Report controller for deficiency(ies)
        /// </summary>
        public DeficienciesReportController(DeficienciesController manager, Deficiency currentDeficiency,
            Company currentCauser, List<Deficiency> deficiencies, params IUserControlFilter[] filters) : base(filters)
        {
            _manager = manager;
            _currentDeficiency = currentDeficiency;
            _currentCauser = currentCauser;
            _deficiencies = deficiencies;
        }

        /// <summary>
        /// Design report controller
        /// </summary>
        public DeficienciesReportController() : base(null)
        {
        }

        /// <summary>
        /// Gets if project logo is required for required data type
        /// </summary>
        public override bool ProjectLogoRequired(ReportDataType dataType) => true;

        /// <summary>
        /// Data types of the deficiency reports
        /// </summary>
        public override ReportDataType[] ReportTypes => new[] { ReportDataType.Deficiency, ReportDataType.FailedDeficiencies, ReportDataType.AllCausers, ReportDataType.AllFailedCausers };

        /// <summary>
        /// Only the deficiency report is about the current deficiency
        /// </summary>
        public override bool IsSingleItemDataType(ReportDataType dataType) => dataType == ReportDataType.Deficiency;

        /// <summary>
        /// Register data for report
        /// </summary>
        public override void RegisterData(Report report, FastReport.Report fastReport)
        {
            // Only the four types in ReportTypes are handled; any other type registers no data.
            // AllCausers is the one type that registers two data sets, causers and project
            // letters.
            var type = ReportsHelper.GetReportDataType(report);
            if (type == ReportDataType.Deficiency)
                RegisterDeficiency(report, fastReport);
            else if (type == ReportDataType.FailedDeficiencies)
                RegisterDeficiencies(report, fastReport); //report on failed data
            else if (type == ReportDataType.AllCausers)
            {
                RegisterCausers(report, fastReport);
                RegisterLetters(report, fastReport);
            }
            else if (type == ReportDataType.AllFailedCausers)
                RegisterCausers(report, fastReport);
        }

        /// <summary>
        /// Register deficiency for export
        /// </summary>
        private void RegisterDeficiency(Report report, FastReport.Report fastReport)
        {
            // The single deficiency is wrapped in a list so the same detail loader used for whole
            // lists can fill it before the DTO is built.
            _manager.LoadDeficiencyDetails(new List<Deficiency> { _currentDeficiency });

            RegisterItem(report, fastReport, DummyHelper.GetDummy(_currentDeficiency, report.CultureInfo, _manager));
        }

        /// <summary>
        /// Register Deficiencies
        /// </summary>
        private void RegisterDeficiencies(Report report, FastReport.Report fastReport)
        {
            var items = new List<Reports.DTO.Deficiency>();
            // Progress start, steps and end bracket the whole conversion loop, so a listener sees
            // one complete run per export.
            OnProgressStart();

            _manager.LoadDeficiencyDetails(_deficiencies);
            for (var i = 0; i < _deficiencies.Count; i++)
            {
                // UI events are pumped on items 0, 25, 50 and so on, which keeps the window
                // responsive during long exports without pumping on every item.
                if ((i % 25) == 0)
                    ApplicationHelper.DoEvents();

                var item = _deficiencies[i];

                items.Add(DummyHelper.GetDummy(item, report.CultureInfo, _manager));
                // Progress is measured before the item counts as done, so with 4 items it reports
                // 0, 25, 50 and 75 and never reaches 100 here; OnProgressEnd closes the run. An
                // empty list skips the loop, so the division never runs with a zero count.
                OnProgress(i * 100.0 / _deficiencies.Count);
            }

            OnProgressEnd();

            // The filters given at construction go along with the list, as they also do for
            // letters.
            RegisterItems(report, fastReport, items, Filters);
        }

        /// <summary>
        /// Register Causers
        /// </summary>
        private void RegisterCausers(Report report, FastReport.Report fastReport)
        {
            var companies = new List<Company>();
            var items = new List<DeficiencyCompany>();

            _manager.LoadDeficiencyDetails(_deficiencies);

            // The current causer, when set, is added first, so it leads the list and is not added
            // again by the loop below.
            if (_currentCauser != null)
                companies.Add(_currentCauser);

            // Gathers each distinct company that caused any deficiency, skipping causers with no
            // company; duplicates are detected with List.Contains.
            foreach (var deficiency in _deficiencies)
                foreach (var causer in deficiency.Causers)
                    if (causer.Company != null && !companies.Contains(causer.Company))
                        companies.Add(causer.Company);

            // Each company's DTO is built from the full deficiency list, not only the deficiencies
            // that company caused.
            foreach (var item in companies)
                items.Add(DummyHelper.GetDummy(item, _deficiencies, report.CultureInfo, _manager));

            // Causers are registered without the filters, unlike the deficiency list and the
            // letters.
            RegisterItems(report, fastReport, items);
        }

        /// <summary>
        /// Register Letters
        /// </summary>
        private void RegisterLetters(Report report, FastReport.Report fastReport)
        {
            var items = new List<Controllers.Reports.DTO.ProjectLetter>();

            // Letters come from the controller, not from the deficiencies, so the letter data does
            // not depend on which deficiencies were passed in.
            _manager.GetLetters().ForEach(x => items.Add(DummyHelper.GetDummy(x)));

            RegisterItems(report, fastReport, items, Filters);
        }
    }
}
