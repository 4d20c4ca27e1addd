/*
 * Gives the current user's employee access to to-do items: permission checks, queries by owner or
 * by source record, creation of new items, and the status and priority lookup lists. Queries run
 * through Executor on the shared context, and new items are added to that context at once. An item
 * is tied to a source record by storing the module type's name in Module and the record's ID in
 * ItemSourceID. AddTodoItem with a module writes those two fields, and the filtered GetTodoItems
 * overload reads them back. Report code calls LoadTodoItemDetails on fetched items before it reads
 * their related status, priority and people.
 */
using TALDAREN.Model;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;

namespace TALDAREN.Controllers.Todo
{
    public class TodoController : GeneralController
    {
        public TodoController(Configuration.ConnectionManager connectionManager, string userName)
            : base(connectionManager, userName) { }

        public TodoController(string userName)
            : base(userName) { }

    #region Rights

        public bool CanEdit()
        {
            return HasRight(Rights.Edit_ToDoList);
        }

        public bool CanPrint()
        {
            return HasRight(Rights.Print_ToDoList);
        }

        /// <summary>
        /// Only the item's creator may edit it, so a user with no linked employee can edit no item.
        /// </summary>
        public bool CanEditItem(TodoItem item)
        {
            if (User.EmployeeID == null)
                return false;
            else
                return item.CreatorID == User.EmployeeID.Value;
        }

    #endregion

    #region Get

        public List<TodoItem> GetTodoItems()
        {
            // A user without an employee ID gets an empty list and no query runs. Otherwise the
            // list holds the items the user is responsible for or created.
            if (User.EmployeeID == null)
                return new List<TodoItem>();

            var query = from x in context.TodoItems
                        where x.ResponsibleID == User.EmployeeID.Value
                            || x.CreatorID == User.EmployeeID.Value
                        select x;

            return Executor.GetList(query);
        }

        public List<TodoItem> GetTodoItems(int itemID, int? projectID, ModuleType type)
        {
            // The enum name is compared to the stored Module text, so it must match what
            // AddTodoItem(module, ...) wrote.
            var module = type.ToString();
            var query = from x in context.TodoItems
                        where x.ItemSourceID == itemID
                            && x.Module == module
                        select x;

            // A null projectID means no project filter at all, not "items without a project". With
            // projectID 5, only items of project 5 are kept.
            if (projectID != null)
                query = query.Where(x => x.ProjectID == projectID.Value);

            return Executor.GetList(query);
        }

        public TodoItem GetTodoItem(int id)
        {
            var query = from x in context.TodoItems
                        where x.ID == id
                        select x;

            return Executor.GetFirstOrDefault(query);
        }

        public void LoadTodoItemDetails(List<TodoItem> items)
        {
            // Null or empty input returns before any query with an empty ID list is sent.
            if (items == null || items.Count() == 0)
                return;

            // The query result is discarded. It only loads Status, Priority, Creator and
            // Responsible into the context, so Entity Framework fills those navigation properties
            // on matching items that the same context already tracks.
            var ids = items.ConvertAll(x => x.ID);
            var query = from x in context.TodoItems.Include(x => x.Status).Include(x => x.Priority).Include(x => x.Creator).Include(x => x.Responsible)
                        where ids.Contains(x.ID)
                        select x;

            Executor.GetList(query);
        }

        public List<TodoItem> GetTodoItemsCreated()
        {
            if (User.EmployeeID == null)
                return new List<TodoItem>();

            var query = from x in context.TodoItems
                        where x.CreatorID == User.EmployeeID.Value
                        select x;

            return Executor.GetList(query);
        }

    #endregion

    #region Create

        public TodoItem AddTodoItem(int? projectID)
        {
            var item = new TodoItem();
            // Adding the item before its fields are filled makes it tracked at once, so the
            // context's next save stores it.
            context.TodoItems.Add(item);

            // Creator stays unset when the user has no employee ID.
            if (User.EmployeeID != null)
                item.Creator = GetEmployee(User.EmployeeID.Value);
            item.ProjectID = projectID;
            // The project name is copied as text when the item is created.
            if (projectID != null)
                item.ProjectName = GetProject(projectID.Value).Name;

            return item;
        }

        public TodoItem AddTodoItem(ModuleType module, int itemID, int? projectID)
        {
            // This builds on the basic overload, so creator and project are set the same way for
            // both kinds of item.
            var item = AddTodoItem(projectID);
            item.Module = module.ToString();
            item.ItemSourceID = itemID;

            return item;
        }

    #endregion

    #region Update
        public void DeleteTodoItem(TodoItem item)
        {
            DeleteItem(item, context.TodoItems);
        }

        public void RefreshTodoItem(TodoItem item)
        {
            RefreshItem(item, context.TodoItems);
        }

    #endregion

        public List<TodoStatus> GetTodoStatuses()
        {
            // Sorted by the Order column, so lists show a fixed sequence rather than table order.
            var query = from x in context.TodoStatuses
                        orderby x.Order
                        select x;

            return Executor.GetList(query);
        }

        public List<TodoPriority> GetTodoPriorities()
        {
            var query = from x in context.TodoPriorities
                        orderby x.Order
                        select x;

            return Executor.GetList(query);
        }
    }
}
