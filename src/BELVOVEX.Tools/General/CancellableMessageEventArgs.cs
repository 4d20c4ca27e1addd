/*
 * Asks handlers a question given as text; a handler sets Cancel to answer no.
 */
using System;

namespace BELVOVEX.Tools.General
{
    public class CancellableMessageEventArgs : EventArgs
    {
        public CancellableMessageEventArgs(string message)
        {
            Message = message;
        }

        public string Message { get; }

        public bool Cancel { get; set; }
    }
}
