/*
 * Carries one item, such as the id of an uploaded file or a downloaded buffer, to handlers.
 */
using System;

namespace BELVOVEX.Tools.General
{
    public class ItemEventArgs<T> : EventArgs
    {
        public ItemEventArgs(T item)
        {
            Item = item;
        }

        public T Item { get; }
    }
}
