/*
 * Reports progress to a handler, which can set Cancel to ask the sender to stop.
 */
using System;

namespace BELVOVEX.Tools.General
{
    public class ProgressEventArgs : EventArgs
    {
        public ProgressEventArgs(double progress)
        {
            Progress = progress;
        }

        public double Progress { get; }

        public bool Cancel { get; set; }
    }
}
