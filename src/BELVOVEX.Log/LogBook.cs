/*
 * Keeps one process-wide registry of loggers, keyed by each logger's ID, and one detail threshold
 * shared by all of them. Callers pass plain text or an ILogProvider to Add. If at least one logger
 * is registered and the threshold is not None, the item goes to every registered logger in turn.
 * Clear is passed on to every logger.
 */
using System;
using System.Collections.Generic;

namespace BELVOVEX.Log
{
    public class LogBook
    {
        /// <summary>
        /// Lazy builds the single instance on the first read of Instance, and the private
        /// constructor stops any other instance from being made.
        /// </summary>
        private static readonly Lazy<LogBook> _lazy = new Lazy<LogBook>(() => new LogBook());
        private readonly Dictionary<string,ILogger> loggers;

        private LogBook()
        {
            LogDetail = LogDetail.Error;
            loggers = new Dictionary<string, ILogger>();
        }

        public static LogBook Instance { get { return _lazy.Value; } }


        public void RegisterLogger(ILogger logger)
        {
            // The dictionary is keyed by ID, so registering a logger whose ID is already present
            // replaces the earlier logger.
            loggers[logger.ID] = logger;
        }


        public void RegisterLogger(ILogger logger, LogDetail detail)
        {
            RegisterLogger(logger);
            // The threshold is global, so this changes it for every registered logger, not only
            // the one just added.
            LogDetail = detail;
        }

        public void UnregisterLogger(string id)
        {
            if (loggers.ContainsKey(id))
            {
                loggers.Remove(id);
            }
        }

        public LogDetail LogDetail { get; set; }

        public void Add(string message)
        {
            Add(message, LogDetail.Information);
        }

        public void Add(string message, LogDetail detail)
        {
            if (loggers.Count == 0 || LogDetail == LogDetail.None)
            {
                return;
            }
            

            // This compares enum values. With the threshold at Error (1), an Information (2)
            // message is dropped and an Error (1) message passes; at Any (3), every level passes.
            if (detail <= LogDetail)
            {
                foreach (var l in loggers.Values)
                {
                    l.Add(message);
                }
            }
        }

        public void Add( ILogProvider provider)
        {
            

            if (loggers.Count == 0 || LogDetail == LogDetail.None)
            {
                return;
            }

            if (provider.DetailType <= LogDetail)
            {
                foreach (var l in loggers.Values)
                {
                    l.Add(provider);
                }
            }

        }

        public void Clear()
        {
            foreach (var l in loggers.Values)
            {
                l.Clear();
            }
        }



    }
}
