/*
 * Checks that SingleThreadExecutor runs queued work in order on one thread other than the
 * caller's. It also checks that work queued right after construction still runs. Named debounce
 * keeps only the newest pending call per name, and the superseded call's post-action still runs
 * after that newest call.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ElraBex.Helper;
using Xunit;

namespace ElraBex.Tests;

public class SingleThreadExecutorTests
{
    [Fact]
    public async Task Queue_RunsTasksInOrderOnOneThread()
    {
        using var executor = new SingleThreadExecutor(CancellationToken.None);
        var runs = new List<(int, int)>();
        var tasks = new List<Task>();
        for (var i = 0; i < 20; i++)
        {
            var n = i;
            tasks.Add(executor.Queue(_ => runs.Add((n, Environment.CurrentManagedThreadId))));
        }

        await Task.WhenAll(tasks);

        Assert.Equal(20, runs.Count);
        // With its index, entry i must equal (i, thread of the first run). That single check
        // proves both order and one thread.
        Assert.All(runs, (run, i) => Assert.Equal((i, runs[0].Item2), run));
        Assert.NotEqual(Environment.CurrentManagedThreadId, runs[0].Item2);
    }

    [Fact]
    public void Queue_KeepsATaskQueuedRightAfterConstruction()
    {
        // Many executors at once keep the cores busy, so a new executor's thread is often not yet running.
        Parallel.For(0, 4000, new ParallelOptions { MaxDegreeOfParallelism = 16 }, _ =>
        {
            using var executor = new SingleThreadExecutor(CancellationToken.None);
            // A task lost before the thread starts would leave Wait returning false after 5
            // seconds.
            Assert.True(executor.Queue(_ => { }).Wait(TimeSpan.FromSeconds(5)));
        });
    }

    [Fact]
    public async Task QueueNamedDebounce_ANewerCallSupersedesThePendingOneAndKeepsItsPostActions()
    {
        using var executor = new SingleThreadExecutor(CancellationToken.None);
        var calls = new List<string>();
        var first = executor.QueueNamedDebounce(_ => calls.Add("first"), 200, "name", _ => calls.Add("post1"));
        var second = executor.QueueNamedDebounce(_ => calls.Add("second"), 200, "name", _ => calls.Add("post2"));
        var other = executor.QueueNamedDebounce(_ => calls.Add("other"), 10, "other");

        // The second call with the same name cancels the first call's pending task.
        Assert.True((await first).IsCanceled);
        // QueueNamedDebounce returns a task of a task, so both layers are awaited.
        await await second;
        await await other;

        // "other" waits 10 ms and runs before "second", which waits 200 ms. post1, kept from the
        // superseded call, runs after "second" and before post2.
        Assert.Equal(["other", "second", "post1", "post2"], calls);
    }
}
