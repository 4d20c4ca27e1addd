/*
 * Extension methods that translate ReportDataType values to and from display names taken from the
 * TALDAREN resource strings, and that read a report's stored data type string back as an enum.
 * Both reverse lookups fall back to Standard when nothing matches, so callers get a usable type
 * instead of an error.
 */
using System;
using System.Linq;
using TALDAREN.Model;
using TALDAREN.ResX;

namespace TALDAREN.Controllers.Reports
{
    #region ReportsHelper

    /// <summary>
    /// Helper class to get name of report type.
    /// </summary>
    public static class ReportsHelper
    {
        /// <summary>
        /// Get name of report type from resource file.
        /// </summary>
        public static string GetName(this ReportDataType dataType)
        {
            // Enum members not listed in this switch have no display name and return null.
            switch (dataType)
            {
                case ReportDataType.SingleItem:
                    return ResX.TALDAREN.SingleItem;
                case ReportDataType.SingleItemCompanyFilter:
                    return ResX.TALDAREN.SingleItemCompanyFilter;
                case ReportDataType.SingleItemWithEmployeePhotos:
                    return ResX.TALDAREN.SingleItemWithEmployeePhotos;
                case ReportDataType.Standard:
                    return ResX.TALDAREN.Standard;
                case ReportDataType.StandardCompanies:
                    return ResX.TALDAREN.StandardCompanies;
                case ReportDataType.StandardLetter:
                    return ResX.TALDAREN.StandardLetter;
                case ReportDataType.ProjectData:
                    return ResX.TALDAREN.ProjectData;
                case ReportDataType.Employee:
                    return ResX.TALDAREN.Employee;
                case ReportDataType.Matrix:
                    return ResX.TALDAREN.Matrix;
                case ReportDataType.DeliverySlips:
                    return ResX.TALDAREN.DeliverySlips;
                case ReportDataType.ConcreteTests:
                    return ResX.TALDAREN.ConcreteTests;
                case ReportDataType.ConcreteCuring:
                    return ResX.TALDAREN.ConcreteCuring;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Get report data type from name.
        /// </summary>
        public static ReportDataType GetReportDataType(string name)
        {
            // Each enum value's display name is compared exactly and case-sensitively with the
            // given name; any other spelling, or text from a different resource set, gives
            // Standard.
            foreach (ReportDataType reportType in Enum.GetValues(typeof(ReportDataType)))
            {
                if (reportType.GetName() == name)
                {
                    return reportType;
                }
            }

            return ReportDataType.Standard;
        }

        /// <summary>
        /// Get report data type from report model report data type property.
        /// </summary>
        public static ReportDataType GetReportDataType(this Model.Report r)
        {
            ReportDataType t;
            // The stored string is normally the enum member name, as import writes it via
            // ToString(); Enum.TryParse also accepts a numeric string, and a null, empty or
            // unknown value gives Standard.
            if (Enum.TryParse<ReportDataType>(r.ReportDataType, out t))
            {
                return t;
            }
            else
            {
                return ReportDataType.Standard;
            }
        }
    }
    #endregion
}
