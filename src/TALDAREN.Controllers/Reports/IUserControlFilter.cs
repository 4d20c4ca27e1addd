using System;
using System.Collections.Generic;
using TALDAREN.Model;

namespace TALDAREN.Controllers.Reports
{
    /// <summary>
    /// Descibes a type that filters a Report
    /// </summary>
    public interface IUserControlFilter
    {
        /// <summary>
        /// Checks whether the item passes all filters.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="item">The item.</param>
        bool PassesFilter<T>(T item);

        /// <summary>
        /// Gets the reports and data exporps supported by this report.
        /// </summary>
        /// <remarks>If the entire class is supported, please list all module types to be on the safe side.</remarks>
        IEnumerable<Tuple<ModuleType, ReportDataType>> ModuleDataTypes { get; }
    }
}
