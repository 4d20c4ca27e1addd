/*
 * Generic base for data controllers over an Entity Framework context that also implements
 * IContextExtensions. Its own On... helpers log each step and raise Loading, Loaded, Saving,
 * Saved, DataError or Question only while eventsEnabled is true. It creates a CommandExecutor on
 * first use, and that executor's events go to the same subscribers. SaveChanges passes every
 * tracked entry through UpdateEntityBeforeSaving, then hands the context to the executor, so
 * callers see errors as DataError plus a false result. Helper methods discard, delete or reload
 * single entities, and Dispose drops subscribers and releases the context.
 */
using TALDAREN.Controllers.Configuration;
using TALDAREN.Model;
using BELVOVEX.Log;
using BELVOVEX.Log.Providers;
using BELVOVEX.Tools.General;
using System;
using System.Data.Entity;

namespace TALDAREN.Controllers
{
    public partial class DBControllerBase<T> : IDisposable, IDBControllerBase where T : DbContext, IContextExtensions
    {
        /// <summary>
        /// Null until the Executor property is first read.
        /// </summary>
        private CommandExecutor _executor;

        private T dbContext;

        /// <summary>
        /// Opisuje parametry połączenia do bazy.
        /// </summary>
        protected ConnectionManager connectionManager;

        public event EventHandler Loading;
        public event EventHandler Loaded;
        public event EventHandler Saving;
        public event EventHandler Saved;
        public event EventHandler<ErrorEventArgs> DataError;
        public event EventHandler<CancellableMessageEventArgs> Question;

        /// <summary>
        /// When false, the On... helpers still log but raise no events, and OnQuestion answers yes
        /// without asking.
        /// </summary>
        protected bool eventsEnabled = true;

        public DBControllerBase() { }

        public DBControllerBase(ConnectionManager connectionManager)
        {
            this.connectionManager = connectionManager;
        }

        #region Public methods

        /// <summary>
        /// Both capability checks read flags straight from connectionManager, so they need it to be
        /// set.
        /// </summary>
        public bool CanUseFileServer()
        {
            return connectionManager.UseFileServer;
        }

        public bool CanUseSMTPServer()
        {
            return connectionManager.UseSMTPServer;
        }

        #endregion

        protected CommandExecutor Executor
        {
            get
            {
                if (_executor == null)
                {
                    _executor = new CommandExecutor();
                    // These relays ignore eventsEnabled and pass the executor along as sender.
                    // Subscribers therefore see the CommandExecutor, not this controller, as the
                    // source of these events.
                    _executor.Loading += (s, o) => Loading?.Invoke(s, o);
                    _executor.Loaded += (s, o) => Loaded?.Invoke(s, o);
                    _executor.DataError += (s, o) => DataError?.Invoke(s, o);
                }
                return _executor;
            }
        }

        public virtual bool HasChanges()
        {
            return context.ChangeTracker.HasChanges();
        }

        public virtual void RevertChanges()
        {
            context.RevertChanges();
        }

        #region Events

        public virtual void UnregisterEvents()
        {
            Loading = null;
            Loaded = null;
            Saving = null;
            Saved = null;
            DataError = null;
        }

        #endregion

        #region Public methods

        public virtual bool SaveChanges()
        {
            if(context == null)
            {
                LogBook.Instance.Add("DBControllerBase: Context not initialized.", LogDetail.Error);
                // A missing context is the one failure that escapes as an exception. Every later
                // failure comes back as false.
                throw new ApplicationException("Context not initialized");
            }

            if (!HasChanges())
            {
               LogBook.Instance.Add("DBControllerBase: No changes found.");
               // With nothing pending, the save counts as a success, so overrides that act on true
               // still run.
               return true;
            }

            foreach (var dbEntry in context.ChangeTracker.Entries())
            {
                // Every tracked entry is passed, including unchanged ones. A user name is supplied
                // only when this controller is a GeneralController; otherwise null goes in.
                context.UpdateEntityBeforeSaving(dbEntry, (this as GeneralController)?.UserName);
            }
            try
            {
                if (!Executor.SaveChanges(context))
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                // This catch handles anything Executor.SaveChanges lets escape, such as an
                // exception raised while it deals with a concurrency conflict, and reports it the
                // same way.
                OnDataError(ex);
                return false;
            }
            return true;
        }

        protected void RollBackEntity<U>(U item) where U : class
        {
            context.RevertChanges(item);
        }

        #region IDisposable Support

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Subscribers are dropped before the context is disposed, so none is notified
                // during teardown.
                UnregisterEvents();
                if (connectionManager != null)
                {
                    connectionManager.UnregisterEvents();
                }
                if (dbContext != null)
                {
                    dbContext.Dispose();
                    // Clearing the field makes a second Dispose call skip the context.
                    dbContext = null;
                }
            }
        }
        #endregion
        #endregion

        #region Events
        protected void OnSaving()
        {
            LogBook.Instance.Add("DBController saving.");
            if (eventsEnabled)
            {
                Saving?.Invoke(this, EventArgs.Empty);
            }
        }

        protected void OnSaved()
        {
            LogBook.Instance.Add("DBController saved.");
            if (eventsEnabled)
            {
                Saved?.Invoke(this, EventArgs.Empty);
            }
        }

        protected void OnLoaded()
        {
            LogBook.Instance.Add("DBController loaded.");
            if (eventsEnabled)
            {
                Loaded?.Invoke(this, EventArgs.Empty);
            }
        }

        protected void OnLoading()
        {
            LogBook.Instance.Add("DBController loading.");
            if (eventsEnabled)
            {
                Loading?.Invoke(this, EventArgs.Empty);
            }
        }

        protected void OnDataError(Exception ex)
        {
            LogBook.Instance.Add(new ExceptionLogProvider(ex));
            if (eventsEnabled)
            {
                DataError?.Invoke(this, ErrorEventArgs.Exception(ex));
            }
        }

        protected bool OnQuestion(string text)
        {
            if (eventsEnabled)
            {
                var answer = new CancellableMessageEventArgs(text);
                Question?.Invoke(this, answer);
                // Returns the inverse of Cancel as the handlers left it. With events off, the
                // answer is always true.
                return !answer.Cancel;
            }
            return true;
        }
        #endregion

        #region Support for collections

        protected void DeleteItem<U>(U item, DbSet<U> collection) where U : class
        {
            // Null or untracked items are ignored, so a second call on an already detached item
            // does nothing.
            if (item == null || context.Entry(item).State == System.Data.Entity.EntityState.Detached)
            {
                return;
            }
            // An item added since loading and not yet saved has no row to delete. Removing it from
            // the set cancels the pending insert instead of marking it Deleted.
            if (collection.Local.Contains(item) && context.Entry(item).State == System.Data.Entity.EntityState.Added)
            {
                collection.Remove(item);
                return;
            }
            // Any other tracked item is marked Deleted, and its row is removed by the next
            // SaveChanges.
            context.Entry(item).State = System.Data.Entity.EntityState.Deleted;
        }

        protected void RefreshItem<U>(U item, DbSet<U> collection) where U : class
        {
            if (item == null || context.Entry(item).State == System.Data.Entity.EntityState.Detached)
            {
                return;
            }
            // An Added item has no database row to reload from, so refreshing it means discarding
            // it through DeleteItem.
            if (context.Entry(item).State == System.Data.Entity.EntityState.Added)
            {
                DeleteItem(item, collection);
                return;
            }
            // Reload replaces the item's values with the database row and drops its unsaved edits.
            context.Entry(item).Reload();
        }

        #endregion
    }
}
