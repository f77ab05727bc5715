/*
 * Cooperative pausing for async work: the source holds a TaskCompletionSource while paused, and
 * tokens handed to workers await its task.
 */
using System.Threading;
using System.Threading.Tasks;

namespace LannoLia.DraraZo.Applications.Common.TaskPause
{
    /// <summary>
    /// Lets running work wait while it is paused: each token's WaitWhilePausedAsync completes at
    /// once when not paused and otherwise when the pause is lifted.
    /// </summary>
    public class PauseTokenSource
    {
        private volatile TaskCompletionSource<bool> _paused;

        public bool IsPaused
        {
            get { return _paused != null; }
            set
            {
                if (value)
                {
                    // Installs a new completion source only when none exists, so repeated pauses
                    // share one task that every waiter awaits.
                    Interlocked.CompareExchange(ref _paused, new TaskCompletionSource<bool>(), null);
                }
                else
                {
                    // Taking the source out and completing it releases all waiters at once;
                    // unpausing when not paused does nothing.
                    TaskCompletionSource<bool> paused = Interlocked.Exchange(ref _paused, null);
                    if (paused != null)
                    {
                        paused.TrySetResult(true);
                    }
                }
            }
        }

        public PauseToken Token
        {
            get { return new PauseToken(this); }
        }

        internal Task WaitWhilePausedAsync()
        {
            TaskCompletionSource<bool> paused = _paused;
            return paused != null ? paused.Task : Task.FromResult(true);
        }
    }

    public struct PauseToken
    {
        private readonly PauseTokenSource _source;

        public PauseToken(PauseTokenSource source)
        {
            _source = source;
        }

        public Task WaitWhilePausedAsync()
        {
            // A default token has no source and never waits.
            return _source == null ? Task.FromResult(true) : _source.WaitWhilePausedAsync();
        }
    }
}
