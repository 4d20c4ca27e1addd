/*
 * Turns a given list of users into report DTOs and registers them with a FastReport report as an
 * Excel table. This is the only data type the controller handles.
 */
using TALDAREN.Controllers.Reports.DTO;
using TALDAREN.Controllers.Reports;
using TALDAREN.Model;
using User = TALDAREN.Model.User;

using System.Collections.Generic;

namespace TALDAREN.Controllers.Users
{
    public class UsersReportController : ReportControllerBase
    {
        private readonly List<User> users;

        public UsersReportController(List<User> users, params IUserControlFilter[] filters)
            : base(filters)
        {
            this.users = users;
        }

        /// <summary>
        /// This constructor leaves users null and passes null filters to the base.
        /// </summary>
        public UsersReportController()
            : base(null)
        { }


        public override ReportDataType[] ReportTypes => new ReportDataType[]
        {
            ReportDataType.EXCEL_TABLE
        };

    #region Register data

        public override void RegisterData(Report report, FastReport.Report fastReport)
        {
            if (ReportsHelper.GetReportDataType(report) == ReportDataType.EXCEL_TABLE)
                RegisterUsers(report, fastReport);
        }

        private void RegisterUsers(Report report, FastReport.Report fastReport)
        {
            var list = new List<Reports.DTO.User>();
            // Each user maps to one DTO, in list order, so an empty list gives an empty DTO list.
            foreach (User user in users)
                list.Add(DummyHelper.GetDummy(user));

            RegisterItems(report, fastReport, list, Filters);
        }

    #endregion

    }
}
