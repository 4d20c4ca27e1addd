/*
 * Base for report controllers that feed data into FastReport. Subclasses declare their report data
 * types and override RegisterData. The static helpers register item lists under the element type's
 * name, and IUserControlFilter instances can drop items first. The events pass messages and
 * progress to whoever hosts the report run.
 */
using TALDAREN.Controllers.Helpers;
using TALDAREN.Controllers.Reports;
using TALDAREN.Model;
using TALDAREN.Model.Helpers;
using BELVOVEX.Tools.General;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using static TALDAREN.Controllers.Localization;

namespace TALDAREN.Controllers
{
    public abstract class ReportControllerBase
    {
        protected ReportControllerBase(IUserControlFilter[] filters)
        {
            Filters = filters;
        }

        public IUserControlFilter[] Filters { get; private set; }
        public abstract ReportDataType[] ReportTypes { get; }

        public event EventHandler<MessageEventArgs> Message;
        public event EventHandler ProgressStart;
        public event EventHandler ProgressEnd;
        public event EventHandler<ProgressEventArgs> Progress;

        /// <summary>
        /// Defaults: no logo is needed, and only Single and SerialLetter count as the single-item
        /// and serial-letter types unless a subclass overrides these.
        /// </summary>
        public virtual bool ProjectLogoRequired(ReportDataType dataType)
        {
            return false;
        }

        public virtual bool IsSingleItemDataType(ReportDataType dataType)
        {
            return dataType == ReportDataType.Single;
        }

        public virtual bool IsSerialLetterDataType(ReportDataType dataType)
        {
            return dataType == ReportDataType.SerialLetter;
        }


        /// <summary>
        /// Empty by default; subclasses override it to register data, and the static helpers below
        /// do the registering.
        /// </summary>
        public virtual void RegisterData(Report report, FastReport.Report fastReport)
        {
        }

        


        /// <summary>
        /// Wraps the item in a one-element list and passes no filters, so the item is always kept.
        /// </summary>
        protected static void RegisterItem<T>(Report report, FastReport.Report fastReport, T item)
        {
            RegisterItems(report, fastReport, new List<T>(new T[] { item }));
        }
        
        protected static void RegisterItems<T>(Report report, FastReport.Report fastReport, IList<T> items,
            params IUserControlFilter[] filters)
        {
            List<T> list = new List<T>();

            var moduleType = ModuleTypeHelper.GetModuleType(report);
            var reportDataType = report.GetReportDataType();
            foreach (var item in items)
            {
                if (filters != null)
                {
                    // An item is kept when every filter either does not apply to this report's
                    // module type and data type pair, or passes the item. A filter set for (module
                    // M, Single) is ignored on a serial-letter report. An empty or null filter
                    // array keeps everything.
                    var result = filters.All(x =>
                        !x.ModuleDataTypes.Any(y => y.Item1 == moduleType && y.Item2 == reportDataType) ||
                        x.PassesFilter(item));
                    if (!result)
                        continue;
                }

                list.Add(item);
            }

            var elementType = typeof(T);
            // The list is registered even when filtering empties it; a List<WBSItem> is registered
            // as "WBSItem".
            fastReport.RegisterData(list, elementType.Name);
        }

        protected void OnMessage(string message)
        {
            Message?.Invoke(this, new MessageEventArgs(message));
        }

        protected void OnProgressStart()
        {
            ProgressStart?.Invoke(this, EventArgs.Empty);
        }

        protected void OnProgressEnd()
        {
            ProgressEnd?.Invoke(this, EventArgs.Empty);
        }

        protected void OnProgress(double progress)
        {
            Progress?.Invoke(this, new ProgressEventArgs(progress));
        }
    }
}
