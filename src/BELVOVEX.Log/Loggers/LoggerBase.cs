/*
 * A base for outputs that only need to write single lines. Both Add overloads go through
 * ProtectedAdd, and the first Dispose runs Flush, so what was logged stays.
 */
using System;

namespace BELVOVEX.Log.Loggers
{
    public abstract class LoggerBase : ILogger, IDisposable
    {
        public abstract string ID { get; }

        protected abstract void ProtectedAdd(string message );
        public abstract void Clear();



        public void Add(string message)
        {
            ProtectedAdd(message);
        }

        public void Add(ILogProvider provider)
        {
            // A provider becomes its message line followed by one line per Data entry, indented
            // three spaces. A null value leaves just "key: ".
            ProtectedAdd(provider.Message);

            foreach (var kv in provider.Data)
            {
                ProtectedAdd("   " + kv.Key + ": " + kv.Value?.ToString());

            }
        }

        public virtual void Flush()
        {
            
        }

        #region IDisposable Support

        private bool _disposed;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // This guard makes every Dispose call after the first do nothing.
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                Flush();
            }

            _disposed = true;
        }
        #endregion
    }
}
