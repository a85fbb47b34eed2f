/*
 * STAND-IN for WPF's Dispatcher, for the test build only: WPF does not run on this machine. It
 * keeps the members the program's own code and tests call: each thread has one dispatcher,
 * BeginInvoke queues a call for it, and PushFrame runs the queued calls on the dispatcher's thread
 * until the frame is told to stop, as a UI thread's message loop would. A frame that waits ten
 * seconds with nothing to run fails with a TimeoutException rather than hanging the tests.
 */
using System.Collections.Concurrent;

namespace System.Windows.Threading
{
    public class DispatcherFrame
    {
        public bool Continue { get; set; } = true;
    }

    public class Dispatcher
    {
        [ThreadStatic]
        private static Dispatcher _current;

        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();

        public static Dispatcher CurrentDispatcher
        {
            get { return _current ?? (_current = new Dispatcher()); }
        }

        public void BeginInvoke(Delegate method, params object[] args)
        {
            _queue.Add(delegate { method.DynamicInvoke(args); });
        }

        public static void PushFrame(DispatcherFrame frame)
        {
            Dispatcher dispatcher = CurrentDispatcher;
            while (frame.Continue)
            {
                Action action;
                if (!dispatcher._queue.TryTake(out action, TimeSpan.FromSeconds(10)))
                    throw new TimeoutException("Nothing was queued on the dispatcher.");
                action();
            }
        }
    }
}
