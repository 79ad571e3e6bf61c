/*
 * Runs an action with Suppressed set to true, then restores the previous value even if the action
 * throws.
 */
using System;

namespace ElraBex.Helper
{
    public class InteractionSuppressor
    {
        public bool Suppressed { get; private set; } = false;
        private readonly object _suppressLock = new object();

        public void SuppressInteraction(Action action)
        {
            // The lock serializes callers across threads, and a nested call on the same thread
            // re-enters and restores its own saved value.
            lock (_suppressLock)
            {
                var wasSuppressed = Suppressed;
                try
                {
                    Suppressed = true;
                    action.Invoke();
                    return;
                }
                finally
                {
                    Suppressed = wasSuppressed;
                }
            }
        }
    }
}
