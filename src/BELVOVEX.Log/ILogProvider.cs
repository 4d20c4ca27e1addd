/*
 * The contract for one log entry: a message, key-value details and the detail level LogBook
 * filters on.
 */
using System.Collections.Generic;

namespace BELVOVEX.Log
{
    public interface ILogProvider
    {
        string Message { get; }
        Dictionary<string,object> Data { get; }
        LogDetail DetailType { get; }
    }
}
