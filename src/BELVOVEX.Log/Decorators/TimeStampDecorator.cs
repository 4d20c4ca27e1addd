/*
 * A decorator that puts the local time, in square brackets and followed by a space, in front of
 * each formatted line when it is added.
 */
using System;

namespace BELVOVEX.Log.Decorators
{
    public class TimeStampDecorator : DelegateBasedDecorator
    {
        public TimeStampDecorator(ILogger logger) : base(logger, (s) => "[" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + "] " + s) { }
    }
}
