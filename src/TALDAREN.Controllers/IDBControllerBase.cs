using System;
using BELVOVEX.Tools.General;

namespace TALDAREN.Controllers
{
    /// <summary>
    /// The base controller definition
    /// </summary>
    public interface IDBControllerBase
    {
        /// <summary>
        /// Occurs when [data error].
        /// </summary>
        event EventHandler<ErrorEventArgs> DataError;

        /// <summary>
        /// Occurs when [loaded].
        /// </summary>
        event EventHandler Loaded;

        /// <summary>
        /// Occurs when [loading].
        /// </summary>
        event EventHandler Loading;

        /// <summary>
        /// Occurs when [question].
        /// </summary>
        event EventHandler<CancellableMessageEventArgs> Question;

        /// <summary>
        /// Occurs when [saved].
        /// </summary>
        event EventHandler Saved;

        /// <summary>
        /// Occurs when [saving].
        /// </summary>
        event EventHandler Saving;

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        void Dispose();

        /// <summary>
        /// Determines whether this instance has changes.
        /// </summary>
        /// <returns></returns>
        bool HasChanges();

        /// <summary>
        /// Saves the changes.
        /// </summary>
        /// <returns></returns>
        bool SaveChanges();

        /// <summary>
        /// Reverts the changes.
        /// </summary>
        void RevertChanges();

        /// <summary>
        /// Unregisters the events.
        /// </summary>
        void UnregisterEvents();
    }
}
