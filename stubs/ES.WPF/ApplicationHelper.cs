// Replaces the ES.WPF library (not available): only the members TALDAREN.Controllers calls,
// written from its callers. WPF types: compiles everywhere, runs on Windows only (not under Mono).
using System.Windows.Threading;

namespace ES.WPF
{
    public static class ApplicationHelper
    {
        /// <summary>Processes the pending dispatcher messages of the current thread.</summary>
        public static void DoEvents()
        {
            var frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background,
                new DispatcherOperationCallback(f => { ((DispatcherFrame)f).Continue = false; return null; }), frame);
            Dispatcher.PushFrame(frame);
        }
    }
}
