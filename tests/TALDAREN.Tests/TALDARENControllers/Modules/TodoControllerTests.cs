/*
 * Checks the to-do controller against the shared module database. Statuses and priorities are
 * seeded through a raw context. A to-do item is then added, read back and deleted through separate
 * controller instances, so each check reads saved rows rather than objects the first controller
 * still holds. A last block checks what a user with no linked employee sees and creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TALDAREN.Controllers.Todo;
using TALDAREN.Model;
using Xunit;

namespace TALDAREN.Tests.TALDARENControllers.Modules
{
    /// <summary>
    /// Classes in one xUnit collection do not run in parallel with each other, and the CoreDatabase
    /// handed to the constructor is the fixture they share.
    /// </summary>
    [Collection("Modules")]
    public class TodoControllerTests
    {
        private readonly CoreDatabase db;

        public TodoControllerTests(CoreDatabase db) => this.db = db;

        [Fact]
        public void TodoForAProject_IsFoundByProject_WithStatusesAndPriorities()
        {
            int employee = Modules.AdminEmployee(db);
            int project = Modules.AddProject(db, "Harbour wall");
            using (var context = db.NewContext())
            {
                // The rows are inserted out of order (Order 2 before 1, 7 before 3), so the sorted
                // assertions below show that the controller orders by Order and not by insertion.
                context.TodoStatuses.Add(new TodoStatus { Order = 2 });
                context.TodoStatuses.Add(new TodoStatus { Order = 1 });
                context.TodoPriorities.Add(new TodoPriority { Order = 7 });
                context.TodoPriorities.Add(new TodoPriority { Order = 3 });
                context.SaveChanges();
            }

            int id;
            using (var controller = new TodoController(db.Manager, TALDARENInitializer.AdminUserName))
            {
                Assert.True(controller.CanEdit() && controller.CanPrint());
                var statuses = controller.GetTodoStatuses();
                var priorities = controller.GetTodoPriorities();
                // Both lists come back sorted ascending, so statuses[0] has Order 1 and
                // priorities[1] has Order 7, which are the values the reloaded item must carry
                // later.
                Assert.Equal(new[] { 1, 2 }, statuses.Select(x => x.Order));
                Assert.Equal(new[] { 3, 7 }, priorities.Select(x => x.Order));

                // The module type, the key 42 and the project given here are the same three values
                // that the GetTodoItems lookups in the second block filter on.
                var item = controller.AddTodoItem(ModuleType.Deficiencies, 42, project);
                item.Description = "Seal the joint";
                item.Responsible = controller.GetEmployee(employee);
                item.Status = statuses[0];
                item.Priority = priorities[1];
                Modules.Save(controller);
                // The ID is read only after Modules.Save, since the item is not yet stored before
                // that call.
                id = item.ID;
                Assert.Equal("Harbour wall", item.ProjectName);
                Assert.True(controller.CanEditItem(item));
            }

            // A new controller is used, so the lookups below go to the database and not to objects
            // the first controller has in memory.
            using (var controller = new TodoController(db.Manager, TALDARENInitializer.AdminUserName))
            {
                // Found through the project it was made for, not through another project or module.
                Assert.Equal(new[] { id }, controller.GetTodoItems(42, project, ModuleType.Deficiencies).Select(x => x.ID));
                // project + 1 is not the project the item was made for, so the same key and module
                // must give an empty result.
                Assert.Empty(controller.GetTodoItems(42, project + 1, ModuleType.Deficiencies));
                Assert.Empty(controller.GetTodoItems(42, project, ModuleType.Photos));
                Assert.Contains(controller.GetTodoItems(), x => x.ID == id);
                Assert.Contains(controller.GetTodoItemsCreated(), x => x.ID == id);

                var item = controller.GetTodoItem(id);
                // Status, priority and creator are read only after LoadTodoItemDetails has run on
                // a one-item list, so the test does not rely on GetTodoItem to fill them.
                controller.LoadTodoItemDetails(new[] { item }.ToList());
                Assert.Equal(1, item.Status.Order);
                Assert.Equal(7, item.Priority.Order);
                Assert.Equal(employee, item.Creator.ID);
                // The five-minute window allows for the time between save and assertion and still
                // shows that the date is set when the item is created.
                Assert.InRange(item.DateCreated, DateTime.Now.AddMinutes(-5), DateTime.Now);

                controller.DeleteTodoItem(item);
                Modules.Save(controller);
                // The lookup of a deleted ID gives null rather than an exception.
                Assert.Null(controller.GetTodoItem(id));
            }

            // A user without an employee has no to-dos of their own (not those of others without a responsible or a
            // creator) and makes them without a creator.
            using (var context = db.NewContext())
            {
                context.Users.Add(new User { UserName = "guest" });
                // Both rows belong to the admin's employee, one only as creator and one only as
                // responsible, so neither may appear in the guest's lists.
                context.TodoItems.Add(new TodoItem { Description = "Unassigned", CreatorID = employee });
                context.TodoItems.Add(new TodoItem { Description = "Handed over", ResponsibleID = employee });
                context.SaveChanges();
            }
            using (var controller = new TodoController(db.Manager, "guest"))
            {
                var errors = new List<Exception>();
                // DataError failures are collected, so the empty lists below are shown to come
                // from filtering and not from a swallowed error.
                controller.DataError += (s, e) => errors.Add(e.ErrorException);
                Assert.Empty(controller.GetTodoItems());
                Assert.Empty(controller.GetTodoItemsCreated());
                Assert.Empty(errors);
                // AddTodoItem with only a project still returns an item, and its Creator stays
                // null because the guest has no employee.
                Assert.Null(controller.AddTodoItem(project).Creator);
            }
        }
    }
}
