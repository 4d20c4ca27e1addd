/*
 * Supplies company data from the address book to FastReport reports. RegisterData picks a path
 * from the report's data type: the single current company, the whole companies list, or the
 * current company with the photos flag set. Each path first has the AddressesController load
 * company details, then turns companies into report DTOs through DummyHelper.GetDummy. It then
 * hands them to the base class's RegisterItem or RegisterItems. The parameterless constructor
 * leaves the manager and both company fields null and passes no filters to the base.
 */
using System;
using System.Collections.Generic;
using TALDAREN.Controllers.Reports;
using TALDAREN.Controllers.Reports.DTO;
using TALDAREN.DB;
using TALDAREN.Model;
using ES.WPF;
using FastReport;
using Company = TALDAREN.Model.Company;

namespace TALDAREN.Controllers.Addresses
{
    public class AddressesReportController : ReportControllerBase
    {
        private readonly Company currentCompany;
        private readonly List<Company> companies;
        private readonly AddressesController manager;

        public AddressesReportController(AddressesController manager, Company currentCompany, List<Company> companies, params IUserControlFilter[] filters)
            : base(filters)
        {
            this.manager = manager;
            this.currentCompany = currentCompany;
            this.companies = companies;
        }
        /// <summary>
        /// Leaves all three fields null; ReportTypes and IsSingleItemDataType do not read them.
        /// </summary>
        public AddressesReportController()
            : base(null)
        {
        }
        public override ReportDataType[] ReportTypes
        {
            get
            {
                return new[] { ReportDataType.All, ReportDataType.Company, ReportDataType.DIN_L_1502_Company_with_HRM };

            }
        }

        public override bool IsSingleItemDataType(ReportDataType dataType)
        {
            // All is the only listed type that yields a list; the other two each describe one
            // company.
            return dataType == ReportDataType.Company || dataType == ReportDataType.DIN_L_1502_Company_with_HRM;
        }
        public override void RegisterData(TALDAREN.Model.Report report, FastReport.Report fastReport)
        {
            // The three checks are independent, and a data type outside ReportTypes registers
            // nothing.
            if (report.GetReportDataType() == ReportDataType.Company) { RegisterCompany(report, fastReport); }
            if (report.GetReportDataType() == ReportDataType.All) { RegisterCompanies(report, fastReport); }
            if (report.GetReportDataType() == ReportDataType.DIN_L_1502_Company_with_HRM) { RegisterCompanyWithEmployeePhotos(report, fastReport); }
        }

        private void RegisterCompany(TALDAREN.Model.Report report, FastReport.Report fastReport)
        {
            // Details are loaded only when a current company is set, but GetDummy is called either
            // way, with false as its second argument.
            if (currentCompany != null) { manager.LoadCompanyDetails(new List<Company> { currentCompany }); }
            RegisterItem(report, fastReport, DummyHelper.GetDummy(currentCompany, false, report.CultureInfo, manager));
        }
        private void RegisterCompanies(TALDAREN.Model.Report report, FastReport.Report fastReport)
        {
            List<TALDAREN.Controllers.Reports.DTO.Company> companyList = new List<Reports.DTO.Company>();
            OnProgressStart();
            // Details for the whole list are loaded in one call before the loop rather than once
            // per company.
            manager.LoadCompanyDetails(companies);
            for (int i = 0; i < companies.Count; i++)
            {
                // Pumps UI messages on every 25th item (i = 0, 25, 50, ...) so the window keeps
                // responding during a long loop.
                if (i % 25 == 0)
                {
                    ApplicationHelper.DoEvents();
                }
                Company c = companies[i];
                companyList.Add(DummyHelper.GetDummy(c, false, report.CultureInfo, manager));
                // Reports the percentage done before item i: with 50 companies, i = 25 reports 50
                // and the last item reports 98, and OnProgressEnd then closes the run.
                OnProgress(i * 100d / companies.Count);
            }
            OnProgressEnd();
            // Unlike the single-item paths, the list is registered together with the Filters given
            // to the constructor.
            RegisterItems<Reports.DTO.Company>(report, fastReport, companyList, Filters);
        }
        private void RegisterCompanyWithEmployeePhotos(TALDAREN.Model.Report report, FastReport.Report fastReport)
        {
            if (currentCompany != null) { manager.LoadCompanyDetails(new List<Company> { currentCompany }); }
            // Same as RegisterCompany except that the second GetDummy argument is true.
            RegisterItem(report, fastReport, DummyHelper.GetDummy(currentCompany, true, report.CultureInfo, manager));
        }
    }
}
