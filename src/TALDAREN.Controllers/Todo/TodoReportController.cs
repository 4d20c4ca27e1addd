using TALDAREN.Controllers.Reports.DTO;
using TALDAREN.Controllers.Reports;
using TALDAREN.Model;
using TodoItem = TALDAREN.Model.TodoItem;

using System.Collections.Generic;
using ES.WPF;

namespace TALDAREN.Controllers.Todo
{
    public class TodoReportController : ReportControllerBase
    {
        private readonly List<TodoItem> todoItems;
        private readonly TodoItem currentTodoItem;
        private readonly TodoController manager; 
        public TodoReportController(TodoController manager, TodoItem currentTodoItem, List<TodoItem> todoItems, params IUserControlFilter[] filters)
            : base(filters)
        {
            this.manager = manager;
            this.currentTodoItem = currentTodoItem;
            this.todoItems = todoItems;
        }

        public TodoReportController()
            : base(null)
        { }


        /// <summary>
        /// A new array is built on each read. These are the two types that RegisterData acts on.
        /// </summary>
        public override ReportDataType[] ReportTypes => new ReportDataType[]
        {
            ReportDataType.IMAGE,
            ReportDataType.EXCEL_TABLE
        };

    #region Register data

        public override void RegisterData(Report report, FastReport.Report fastReport)
        {
            if (ReportsHelper.GetReportDataType(report) == ReportDataType.IMAGE)
                RegisterTodoItem(report, fastReport);

            if (ReportsHelper.GetReportDataType(report) == ReportDataType.EXCEL_TABLE)
                RegisterTodoItems(report, fastReport);
        }

        private void RegisterTodoItem(Report report, FastReport.Report fastReport)
        {
            // The single item is wrapped in a list because the detail loader takes a list.
            manager.LoadTodoItemDetails(new List<TodoItem> { currentTodoItem });
            RegisterItem(report, fastReport, DummyHelper.GetDummy(currentTodoItem, report.CultureInfo));
        }

        private void RegisterTodoItems(Report report, FastReport.Report fastReport)
        {
            var list = new List<Reports.DTO.TodoItem>();
            OnProgressStart();
            manager.LoadTodoItemDetails(todoItems);
            for (int i = 0; i < todoItems.Count; i++)
            {
                // Yields to the UI every 25 items, at i = 0, 25, 50 and so on, so long lists do
                // not freeze the window.
                if (i % 25 == 0)
                    ApplicationHelper.DoEvents();

                TodoItem item = todoItems[i];
                list.Add(DummyHelper.GetDummy(item, report.CultureInfo));
                // Progress is a percentage computed before the item counts as done. With 50 items,
                // i = 25 gives 50 and the last item gives 98. OnProgressEnd then closes the run.
                OnProgress(i * 100 / ((double)todoItems.Count));
            }
            OnProgressEnd();
            RegisterItems(report, fastReport, list, Filters);
        }

    #endregion

    }
}
