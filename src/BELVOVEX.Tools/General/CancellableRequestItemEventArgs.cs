/*
 * Requests an item from handlers: a handler fills Item, or sets Cancel to refuse.
 */
using System;

namespace BELVOVEX.Tools.General
{
    public class CancellableRequestItemEventArgs<T> : EventArgs
    {
        public T Item { get; set; }

        public bool Cancel { get; set; }
    }
}
