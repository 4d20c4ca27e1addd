/*
 * Supplies the data for three report types, all about the current meeting: the meeting itself, its
 * to-do items grouped by responsible employee, and letters. The constructor either takes the given
 * meeting items or collects them from every topic of the meeting. The meeting and to-do
 * registrations ask the manager to load the meeting's details before building DTOs. The letters
 * type registers the meeting first, then the manager's letters and the companies of the manager's
 * project, each as a separate data set.
 */
using TALDAREN.Controllers.Reports;
using TALDAREN.Model;
using BELVOVEX.WPF;
using System.Collections.Generic;

namespace TALDAREN.Controllers.Meetings
{
    using DTO = TALDAREN.Controllers.Reports.DTO;
    public class MeetingsReportController : ReportControllerBase
    {
        private readonly Meeting currentMeeting;
        private readonly List<MeetingItemBase> meetingItems;
        private readonly MeetingsController manager;

        public MeetingsReportController(MeetingsController manager, Meeting currentMeeting, List<MeetingItemBase> meetingItems, params IUserControlFilter[] filters)
            : base(filters)
        {
            this.manager = manager;
            this.currentMeeting = currentMeeting;
            // With no items given, the items of all topics are joined in topic order: topics with
            // 2 and 3 items yield a list of 5. A non-null list is used as it is, even when empty.
            if (meetingItems == null)
            {
                this.meetingItems = new List<MeetingItemBase>();
                foreach (Topic item in currentMeeting.Topics)
                {
                    this.meetingItems.AddRange(item.Items);
                }
            }
            else
            {
                this.meetingItems = meetingItems;
            }
        }

        /// <summary>
        /// Constructor for getting report filters
        /// </summary>
        public MeetingsReportController()
            : base(null)
        {
        }

        /// <summary>
        /// Each type maps to one branch of RegisterData.
        /// </summary>
        public override ReportDataType[] ReportTypes => new[] { ReportDataType.Meeting, ReportDataType.Todo, ReportDataType.Letters };

        /// <summary>
        /// Every report type of this controller asks for the project logo.
        /// </summary>
        public override bool ProjectLogoRequired(ReportDataType dataType)
        {
            return true;
        }

        /// <summary>
        /// Each of its reports is about the current meeting
        /// </summary>
        public override bool IsSingleItemDataType(ReportDataType dataType)
        {
            return true;
        }

        public override void RegisterData(Report report, FastReport.Report fastReport)
        {
            switch (report.GetReportDataType())
            {
                case ReportDataType.Meeting:
                    RegisterMeeting(report, fastReport);
                    break;
                case ReportDataType.Todo:
                    RegisterTodoItems(report, fastReport);
                    break;
                // The meeting registration runs first, which loads the meeting details; the
                // letters and companies follow.
                case ReportDataType.Letters:
                    RegisterMeeting(report, fastReport);
                    RegisterLetters(report, fastReport);
                    RegisterCompanies(report, fastReport);
                    break;
            }
        }

        private void RegisterMeeting(Report report, FastReport.Report fastReport)
        {
            // Details are loaded before the DTO is built from the meeting, its items and the
            // manager.
            manager.LoadMeetingDetails(currentMeeting);
            RegisterItem(report, fastReport, DTO.DummyHelper.GetDummy(currentMeeting, meetingItems, manager));
        }

        private void RegisterTodoItems(Report report, FastReport.Report fastReport)
        {
            manager.LoadMeetingDetails(currentMeeting);

            // Collects each responsible employee once, in order of first appearance, using
            // List.Contains equality: items with {e1, e2} and {e2, e3} give e1, e2, e3.
            var responsibles = new List<Employee>();
            foreach (var item in meetingItems)
            {
                foreach (var responsible in item.Responsibles)
                {
                    if (!responsibles.Contains(responsible))
                    {
                        responsibles.Add(responsible);
                    }
                }
            }
            List<DTO.MeetingItemEmployee> data = new List<DTO.MeetingItemEmployee>();
            responsibles.ForEach(x => data.Add(DTO.DummyHelper.GetDummy(x, currentMeeting, manager)));
            // Unlike the letters and companies, this data set is registered without the filters.
            RegisterItems(report, fastReport, data);
        }

        private void RegisterLetters(Report report, FastReport.Report fastReport)
        {
            List<DTO.ProjectLetter> data = new List<DTO.ProjectLetter>();
            // Every letter the manager returns becomes a DTO, and the list is registered with the
            // filters.
            manager.GetLetters().ForEach(x => data.Add(DTO.DummyHelper.GetDummy(x)));
            RegisterItems(report, fastReport, data, Filters);
        }

        private void RegisterCompanies(Report report, FastReport.Report fastReport)
        {
            List<DTO.CompanyAddress> data = new List<DTO.CompanyAddress>();
            // The companies are those of the manager's current project ID.
            manager.GetCompanies(manager.ProjectID).ForEach(x => data.Add(DTO.DummyHelper.GetDummy(x)));
            RegisterItems(report, fastReport, data, Filters);
        }
    }
}
