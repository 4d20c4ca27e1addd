/*
 * Queues work at Normal priority on the current thread's dispatcher and checks that DoEvents runs
 * it before returning.
 */
using System.Windows.Threading;
using BELVOVEX.WPF;
using Xunit;

namespace TALDAREN.Tests.BELVOVEXTools
{
    public class WpfTests
    {
        [Fact]
        public void DoEventsRunsWorkQueuedOnTheDispatcher()
        {
            bool ran = false;
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Action(() => ran = true));
            ApplicationHelper.DoEvents();
            Assert.True(ran);
        }
    }
}
