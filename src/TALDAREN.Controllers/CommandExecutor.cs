/*
 * Runs Entity Framework queries and saves for a controller, and turns failures into a DataError
 * event instead of exceptions. Each read method raises Loading, logs the generated SQL to the
 * shared LogBook, runs the query, then raises Loaded. On any exception it logs the error, reports
 * it through DataError and returns default(T) or an empty list. SaveChanges first puts back a null
 * CompanyID on modified Employee entries, then retries the save when the database reports a
 * concurrency conflict.
 */
using BELVOVEX.Tools.General;
using System;
using System.Data.Entity;
using System.Linq;
using System.Data.Entity.Core;
using System.Data.Entity.Infrastructure;
using System.Collections.Generic;
using BELVOVEX.Log;
using BELVOVEX.Log.Providers;
using TALDAREN.Model;

namespace TALDAREN.Controllers
{
    public class CommandExecutor
    {
        /// <summary>
        /// Loading is raised just before a query runs and Loaded only after it has returned. When a
        /// query throws, Loaded is skipped and DataError is raised instead, so a listener that
        /// shows a busy state must end it on either event.
        /// </summary>
        public event EventHandler Loading;
        public event EventHandler Loaded;
        public event EventHandler<ErrorEventArgs> DataError;

        public bool SaveChanges(DbContext context)
        {
            // Counts concurrency conflicts. The loop below runs again only while this is between 1
            // and 99.
            int counter = 0;
            // Only modified entries are checked. Added or deleted Employee rows keep whatever
            // CompanyID they carry.
            foreach (System.Data.Entity.Infrastructure.DbEntityEntry item in context.ChangeTracker.Entries().Where(x => x.State == EntityState.Modified))
            {
                if (item.Entity is Employee employee)
                {
                    if (item.CurrentValues["CompanyID"] == null)
                    {
                        // A null CompanyID on a modified Employee is replaced by the value loaded
                        // from the database, so this path never writes null into that column.
                        employee.CompanyID = (int)item.OriginalValues["CompanyID"];
                    }
                }
            }
            do
            {
                try
                {
                    context.SaveChanges();
                    return true;
                }
                catch (OptimisticConcurrencyException)
                {
                    // After reverting, the method calls itself. The retry repeats the Employee
                    // check and the whole loop with a fresh counter.
                    context.RevertChanges();
                    return SaveChanges(context);
                }
                catch (DbUpdateConcurrencyException e)
                {
                    counter++;
                    // Single() expects exactly one entry in the conflict. That entry's stored
                    // original values are replaced with the current database row, so the next
                    // attempt compares against what is really stored.
                    var entry = e.Entries.Single();
                    entry.OriginalValues.SetValues(entry.GetDatabaseValues());
                }
                catch (Exception ex)
                {
                    // Any other failure is logged and sent to DataError, and the caller gets false
                    // instead of an exception.
                    OnDataError(ex);
                    return false;
                }
            }
            while (counter > 0 && counter < 100);
            // Reached only after repeated concurrency conflicts. Each conflict adds one to
            // counter, so if the 100th attempt also fails, counter reaches 100, the loop stops and
            // the save reports false.
            return false;
        }

        public T GetFirstOrDefault<T>(DbQuery<T> query)
        {
            try
            {
                OnLoading();
                // ToString on a DbQuery gives the SQL text Entity Framework will send. It is
                // logged before execution, so a failing query still leaves its SQL in the log.
                var sql = query.ToString();
                LogBook.Instance.Add("SQL: " + sql, LogDetail.Any);
                var result = query.FirstOrDefault();
                OnLoaded();
                return result;
            }
            catch (EntitySqlException ex)
            {
                OnDataError(ex);
            }
            catch (ArgumentException ex)
            {
                if (ex.Message.Contains("specified named connection is either not found"))
                {
                    OnDataError(ex);
                }
                else
                {
                    OnDataError(ex);
                }
            }
            catch (MetadataException ex)
            {
                OnDataError(ex);
            }
            catch (Exception ex)
            {
                OnDataError(ex);
            }
            // Failure returns default(T). Callers cannot tell this apart from "no row found"
            // except through DataError.
            return default(T);
        }

        public T GetFirstOrDefault<T>(IQueryable<T> query)
        {
            try
            {
                OnLoading();
                // The cast to DbQuery<T> is used only to get the SQL text for the log. The query
                // itself runs through the IQueryable.
                var sql = (query as DbQuery<T>).ToString();
                LogBook.Instance.Add("SQL: " + sql, LogDetail.Any);
                var result = query.FirstOrDefault();
                OnLoaded();
                return result;
            }
            catch (EntitySqlException ex)
            {
                OnDataError(ex);
            }
            catch (ArgumentException ex)
            {
                if (ex.Message.Contains("specified named connection is either not found"))
                {
                    OnDataError(ex);
                }
                else
                {
                    OnDataError(ex);
                }
            }
            catch (MetadataException ex)
            {
                OnDataError(ex);
            }
            catch (Exception ex)
            {
                OnDataError(ex);
            }
            return default(T);
        }

        public List<T> GetList<T>(DbQuery<T> query)
        {
            try
            {
                OnLoading();
                var sql = query.ToString();
                LogBook.Instance.Add("SQL: " + sql, LogDetail.Any);
                List<T> result = query.ToList();
                OnLoaded();
                return result;
            }
            catch (EntitySqlException ex)
            {
                OnDataError(ex);
            }
            catch (ArgumentException ex)
            {
                if (ex.Message.Contains("specified named connection is either not found"))
                {
                    OnDataError(ex);
                }
                else
                {
                    OnDataError(ex);
                }
            }
            catch (MetadataException ex)
            {
                OnDataError(ex);
            }
            catch (Exception ex)
            {
                OnDataError(ex);
            }
            // On failure the caller gets a new empty list, never null.
            return new List<T>();
        }

        public List<T> GetList<T>(IQueryable<T> query)
        {
            try
            {
                OnLoading();
                var sql = (query as DbQuery<T>).ToString();
                // Besides the SQL, this overload also logs the LINQ expression tree.
                LogBook.Instance.Add("Expression: " + query.Expression?.ToString(), LogDetail.Any);
                LogBook.Instance.Add("SQL: " + sql, LogDetail.Any);
                List<T> result = query.ToList();
                OnLoaded();
                return result;
            }
            catch (EntitySqlException ex)
            {
                OnDataError(ex);
            }
            catch (ArgumentException ex)
            {
                if (ex.Message.Contains("specified named connection is either not found"))
                {
                    OnDataError(ex);
                }
                else
                {
                    OnDataError(ex);
                }
            }
            catch (MetadataException ex)
            {
                OnDataError(ex);
            }
            catch (Exception ex)
            {
                OnDataError(ex);
            }
            return new List<T>();
        }

        protected void OnDataError(Exception ex)
        {
            // Every error is written to the LogBook whether or not anyone subscribes to DataError.
            LogBook.Instance.Add(new ExceptionLogProvider(ex));
            DataError?.Invoke(this, ErrorEventArgs.Exception(ex));
        }

        protected void OnLoading()
        {
            Loading?.Invoke(this, EventArgs.Empty);
        }

        protected void OnLoaded()
        {
            Loaded?.Invoke(this, EventArgs.Empty);
        }

        public void UnregisterEvents()
        {
            // Setting the events to null drops every subscriber at once. The executor still works
            // afterwards but raises nothing.
            Loading = null;
            Loaded = null;
            DataError = null;
        }
    }
}
