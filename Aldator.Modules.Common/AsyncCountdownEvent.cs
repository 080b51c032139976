/*
 * Provides an awaitable countdown: callers add or signal counts under a lock, and a
 * TaskCompletionSource completes when the count reaches zero, then gets replaced once the count
 * rises again.
 */
namespace Aldator.Modules.Common;

/// <summary>A countdown that can be awaited: <see cref="WaitAsync"/> completes once the count has come down to zero.</summary>
public sealed class AsyncCountdownEvent
{
    private readonly object _lock = new();
    private int _count;
    /// <summary>
    /// Asynchronous continuations keep awaiters from running inline inside Signal.
    /// </summary>
    private TaskCompletionSource _tcs = new(TaskCreationOptions.RunContinuationsAsynchronously);

    public AsyncCountdownEvent(int initialCount)
    {
        if (initialCount < 0)
        {
            throw new ArgumentOutOfRangeException(nameof(initialCount));
        }
        _count = initialCount;
        if (_count == 0)
        {
            _tcs.SetResult();
        }
    }

    public void AddCount(int count)
    {
        lock (_lock)
        {
            // Going up from zero needs a fresh, uncompleted source, because the old one has
            // already completed.
            if (_count == 0 && count > 0)
            {
                _tcs = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            }
            _count += count;
        }
    }

    public void Signal()
    {
        TaskCompletionSource? done = null;
        lock (_lock)
        {
            if (_count == 0)
            {
                throw new InvalidOperationException("The countdown is already at zero.");
            }
            if (--_count == 0)
            {
                // The source is captured under the lock but completed outside it, so continuations
                // never run while the lock is held.
                done = _tcs;
            }
        }
        done?.TrySetResult();
    }

    public Task WaitAsync()
    {
        lock (_lock)
        {
            return _tcs.Task;
        }
    }
}
