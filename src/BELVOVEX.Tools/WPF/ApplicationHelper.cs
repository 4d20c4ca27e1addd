/*
 * Lets the WPF dispatcher process pending work (rendering, input) while a long job runs on the UI
 * thread: pushes a frame that ends once everything queued above Background priority has run.
 */
using System.Windows.Threading;

namespace BELVOVEX.WPF
{
    public static class ApplicationHelper
    {
        public static void DoEvents()
        {
            var frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(f =>
            {
                ((DispatcherFrame)f).Continue = false;
                return null;
            }), frame);
            Dispatcher.PushFrame(frame);
        }
    }
}
