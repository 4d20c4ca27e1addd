/*
 * Carries a status or information text to StatusChanged and Message handlers.
 */
using System;

namespace BELVOVEX.Tools.General
{
    public class MessageEventArgs : EventArgs
    {
        public MessageEventArgs(string message)
        {
            Message = message;
        }

        public string Message { get; }
    }
}
