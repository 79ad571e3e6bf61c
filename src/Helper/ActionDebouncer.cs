using System;
using System.Threading;

namespace ElraBex.Helper
{
    public class ActionDebouncer
    {
        private readonly System.Timers.Timer _timer;
        private int _queueCount;

        /// <summary>
        /// Every Queue restarts the wait, so the action runs once, delayMs after the last Queue.
        /// </summary>
        public ActionDebouncer(int delayMs, Action action)
        {
            _timer = new System.Timers.Timer();
            _timer.Interval = delayMs;
            _timer.Elapsed += (sender, args) =>
            {
                action();
                // Runs on a timer thread; the count resets only after the action returns.
                _queueCount = 0;
            };
            // Fires once per Start instead of repeating.
            _timer.AutoReset = false;
        }
        
        public void Queue()
        {
            _queueCount++;
            _timer.Stop();
            _timer.Start();
        }

        // This is horrible for multiple reasons - only for use in testing code
        // where there is no possibility for requests to be enqueued during running this method.
        public void WaitUntilActionRuns()
        {
            while (_queueCount > 0)
            {
                Thread.Sleep(100);
            }
        }
    }
}
