/*
 * Carries an exception to Error and DataError handlers; Message is the exception's message.
 */
using System;

namespace BELVOVEX.Tools.General
{
    public class ErrorEventArgs : EventArgs
    {
        public ErrorEventArgs(System.Exception exception)
        {
            ErrorException = exception;
        }

        public System.Exception ErrorException { get; }

        public string Message => ErrorException?.Message;

        public static ErrorEventArgs Exception(System.Exception ex)
        {
            return new ErrorEventArgs(ex);
        }
    }
}
