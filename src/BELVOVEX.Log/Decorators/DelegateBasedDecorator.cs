/*
 * Wraps another logger and passes every call through, running each plain line and each provider
 * message through a formatting function first. It reports the inner logger's ID, so registering it
 * in LogBook replaces an undecorated logger with the same ID. Disposing it also disposes the inner
 * logger.
 */
using System;

namespace BELVOVEX.Log.Decorators
{
    public class DelegateBasedDecorator : ILogger, IDisposable
    {
        private readonly ILogger _logger;
        private readonly Func<string, string> _formatter;

        public DelegateBasedDecorator(ILogger logger, Func<string,string> formatter)
        {
            _logger = logger;
            _formatter = formatter;
        }

        public string ID => _logger.ID;

        public void Add(string message)
        {
            _logger.Add(_formatter.Invoke(message));
        }

        public void Add(ILogProvider provider)
        {
            // Only the message is formatted. The Data lines go out unformatted, indented two
            // spaces, each as its own Add on the inner logger.
            _logger.Add(_formatter.Invoke(provider.Message));

            foreach (var kv in provider.Data)
            {
                _logger.Add("  " + kv.Key + ": " + kv.Value?.ToString());

            }
        }


        public void Clear()
        {
            _logger.Clear();
        }







        public void Flush()
        {
            _logger.Flush();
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
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                _logger.Dispose();
            }

            _disposed = true;
        }
        #endregion
    }
}
