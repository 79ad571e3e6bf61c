/*
 * Runs every task scheduled on it on one dedicated thread, which drains a blocking queue until the
 * shared token is cancelled or Dispose completes adding. Queue wraps a plain action in a task
 * scheduled here. QueueNamedDebounce records a named pending action and invalidates the newest
 * earlier entry with the same name, carrying its post-actions forward. After the delay, the
 * continuation removes its entry and, unless superseded, schedules the action followed by all
 * accumulated post-actions on the executor thread. The _isExecuting flag is cleared when the loop
 * ends, after which new tasks are dropped.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace ElraBex.Helper;

public sealed class SingleThreadExecutor : TaskScheduler, IDisposable
{
    private bool _isExecuting;
    /// <summary>
    /// Passed to every action and to the consuming loop; cancelling it ends the loop.
    /// </summary>
    private CancellationToken CancellationToken { get; }
    /// <summary>
    /// Hand-off point between QueueTask callers on any thread and the single consuming thread.
    /// </summary>
    private BlockingCollection<Task> TaskQueue { get; } = new();
    private Thread ExecutorThread { get; }

    /// A queue of delayed actions.
    private readonly List<ActionInfo> _delayedActions = [];
    /// A lock used to synchronize access to `_delayedActions`.
    private readonly object _delayedActionLock = new();

    public SingleThreadExecutor(CancellationToken cancellationToken)
    {
        CancellationToken = cancellationToken;
        // The flag is set before the thread starts, so a task queued right after construction is
        // kept; only an executor whose loop has ended refuses tasks.
        _isExecuting = true;
        // A new Thread is a foreground thread by default, so it keeps the process alive until the
        // loop ends.
        ExecutorThread = new Thread(RunOnCurrentThread)
        {
            Name = $"Single Thread Executor {Guid.NewGuid()}"
        };
        ExecutorThread.Start();
    }

    public Task Queue(Action<CancellationToken> action)
    {
        // Passing this scheduler routes the task through QueueTask onto the executor thread; the
        // token only prevents a task that has not started yet.
        return Task.Factory.StartNew(() => action(CancellationToken), CancellationToken, TaskCreationOptions.None, this);
    }

    /// <summary>
    /// The outer task completes once the delay has passed and the continuation has run; the inner
    /// task is the real run, or a cancelled task if a newer same-name call superseded it. For
    /// example, calls named "save" at 0 ms and 100 ms with a 300 ms delay: at 300 ms the first
    /// entry is found invalidated and cancelled, and at 400 ms the second action runs with both
    /// post-actions.
    /// </summary>
    public Task<Task> QueueNamedDebounce(Action<CancellationToken> action, int delayMs, string name = "<default>", Action<CancellationToken>? postAction = null)
    {
        var actionInfo = AddToDelayedActions(action, name, postAction);
        // If the token is cancelled during the delay, the continuation never runs and the entry
        // stays in _delayedActions.
        return Task.Delay(delayMs, CancellationToken).ContinueWith(_ => RunDelayedAction(actionInfo), CancellationToken);
    }

    /// Run the given action if it is still in the queue. Meant to be used with `ContinueWith` as above.
    private Task RunDelayedAction(ActionInfo actionInfo)
    {
        lock (_delayedActionLock)
        {
            // Removal happens before the invalidation check, so an entry leaves the list whether
            // it runs or is skipped.
            _delayedActions.Remove(actionInfo);
            if (actionInfo.Invalidated)
            {
                // Task.FromCanceled accepts only a token that is already cancelled, so a throwaway
                // source is cancelled just to produce one.
                using var canceledTokenSource = new CancellationTokenSource();
                var cancelledToken = canceledTokenSource.Token;
                canceledTokenSource.Cancel();
                return Task.FromCanceled(cancelledToken);
            }

            return Task.Factory.StartNew(() =>
            {
                LogHelper.Logger.LogTrace("Invoking {name}", actionInfo.Name);
                actionInfo.Action(CancellationToken);
                // Post-actions run after the main action, in the order they were added, with the
                // ones inherited from superseded entries first.
                foreach (var postAction in actionInfo.PostActions)
                {
                    postAction(CancellationToken);
                }
            }, CancellationToken, TaskCreationOptions.None, this);
        }
    }

    private ActionInfo AddToDelayedActions(Action<CancellationToken> action, string name, Action<CancellationToken>? postAction)
    {
        lock (_delayedActionLock)
        {
            // Only the newest same-name entry needs invalidating, because every older one was
            // invalidated when its successor was added.
            var last = _delayedActions.LastOrDefault(ai => Equals(name, ai.Name));
            // Copying the superseded entry's post-actions keeps them from being lost when its own
            // run is skipped.
            var actionInfo = new ActionInfo(name, action, postAction, last?.PostActions);
            last?.Invalidate();
            _delayedActions.Add(actionInfo);
            return actionInfo;
        }
    }

    private void RunOnCurrentThread()
    {
        // The flag gates QueueTask and inline execution; it is cleared when the loop ends.
        try
        {
            // Blocks until a task arrives; ends normally once CompleteAdding has been called and
            // the queue is empty, or throws OperationCanceledException when the token is
            // cancelled.
            foreach (var task in TaskQueue.GetConsumingEnumerable(CancellationToken))
            {
                LogHelper.Logger.LogTrace("Executing task {task}", task.Id);
                // The result is ignored; TryExecuteTask returns false for a task that already ran
                // inline or was cancelled.
                TryExecuteTask(task);
                LogHelper.Logger.LogTrace("Done executing task {task}", task.Id);
            }
        }
        catch (OperationCanceledException)
        {
            LogHelper.Logger.LogInformation("Executor cancelled");
        }
        finally
        {
            _isExecuting = false;
        }
    }

    public void Dispose()
    {
        // Only stops accepting new tasks; tasks already queued still drain, and the token is not
        // cancelled.
        TaskQueue.CompleteAdding();
    }

    protected override IEnumerable<Task> GetScheduledTasks()
    {
        // Returns a copied snapshot of waiting tasks for debugger views, not the live collection.
        var tasks = new Task[TaskQueue.Count];
        TaskQueue.CopyTo(tasks, 0);
        return tasks;
    }

    protected override void QueueTask(Task task)
    {
        try
        {
            // A task arriving after Dispose or after the loop has ended is dropped here and never
            // run by this scheduler.
            if (TaskQueue.IsAddingCompleted || !_isExecuting)
            {
                return;
            }

            TaskQueue.Add(task, CancellationToken);
        }
        catch (OperationCanceledException)
        {
            LogHelper.Logger.LogInformation("Executor cancelled");
        }
    }

    protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
    {
        // Inlining is allowed only for tasks not yet in TaskQueue and only while the loop is
        // alive; queued tasks are left to the executor thread.
        return !taskWasPreviouslyQueued && _isExecuting && TryExecuteTask(task);
    }

    /// <summary>
    /// Counts waiting tasks only, not the one currently executing.
    /// </summary>
    public int QueuedCount => TaskQueue.Count;

    // Represents a delayed action. Evil, do not look!
    // But this allows us to execute multiple queued actions with the same name in one call.
    private sealed class ActionInfo
    {
        public string Name { get; }
        /// <summary>
        /// Set once by a newer same-name entry and read by RunDelayedAction, both under
        /// _delayedActionLock.
        /// </summary>
        public bool Invalidated { get; private set; }
        public Action<CancellationToken> Action { get; private set; }
        public List<Action<CancellationToken>> PostActions { get; } = [];

        public ActionInfo(string name, Action<CancellationToken> action, Action<CancellationToken>? postAction = null, List<Action<CancellationToken>>? existingPostActions = null)
        {
            Name = name;
            Action = action;
            // With a first call adding post-action P1 and a second adding P2, the second entry's
            // list becomes [P1, P2].
            if (existingPostActions != null)
            {
                PostActions.AddRange(existingPostActions);
            }

            if (postAction != null)
            {
                PostActions.Add(postAction);
            }
        }

        public void Invalidate()
        {
            Invalidated = true;
        }
    }
}
