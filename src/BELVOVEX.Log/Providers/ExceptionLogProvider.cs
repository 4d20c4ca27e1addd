/*
 * Turns an exception into an ILogProvider so loggers can write it. The exception message is the
 * main line, and its type, source, stack trace and Data entries become detail pairs. The level is
 * always Error.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace BELVOVEX.Log.Providers
{
    public class ExceptionLogProvider : ILogProvider
    {
        private readonly Exception exception;


        public ExceptionLogProvider(Exception exception)
        {
            this.exception = exception;
        }



        public Dictionary<string, object> Data
        {
            get
            {
                // A new dictionary is built on every read, and the three fixed keys are added
                // first.
                var data = new Dictionary<string, object>
                {
                    { "ExceptionType", exception.GetType() },
                    { "Source", exception.Source },
                    { "StackTrace", exception.StackTrace }
                };

                if (exception.Data != null)
                {
                    foreach (DictionaryEntry e in exception.Data)
                    {
                        // Keys are compared by their string form. An exception Data entry keyed
                        // "Source" is therefore skipped and the fixed value stays, and when two
                        // keys have the same text, the first one wins.
                        if (!data.ContainsKey(e.Key.ToString()))
                        {
                            data.Add(e.Key.ToString(), e.Value);
                        }
                    }
                }

                return data;
            }
        }

        public string Message
        {
            get
            {
                return exception.Message;
            }
        }

        public LogDetail DetailType
        {
            get
            {
                return LogDetail.Error;
            }
        }



    }
}
