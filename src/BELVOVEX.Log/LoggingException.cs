/*
 * An exception that reports itself to the shared LogBook at Error level as soon as it is built
 * with a message, before it is ever thrown. The protected parameterless constructor does not log.
 */
using BELVOVEX.Log.Providers;
using System;

namespace BELVOVEX.Log
{
    public class LoggingException : ApplicationException
    {
        protected LoggingException()
        {
        }

        public LoggingException(string message) : base(message)
        {
            WriteToLog();
        }

        public LoggingException(string message, Exception innerException) : base(message, innerException)
        {
            WriteToLog();
        }

        private void WriteToLog()
        {
            var p = new ExceptionLogProvider(this);
            LogBook.Instance.Add(p);
        }
    }
}
