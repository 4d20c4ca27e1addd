/*
 * The contract every output meets: an ID for the registry, line and provider input, clear, flush
 * and dispose.
 */
using System;

namespace BELVOVEX.Log
{
    public interface ILogger : IDisposable
    {
        string ID { get; }
        void Add(string message);
        void Add(ILogProvider provider);
        void Clear();
        void Flush();

    }
}
