/*
 * Wraps a task so that awaiting it throws a TimeoutException if the task has not finished within
 * the given span. Otherwise the task's own result or exception comes through. Both overloads race
 * the task against a cancellable delay.
 */
namespace FarmManagement.Core.DotNetExtensions;

public static class TaskExtensions
{
    public static async Task<TResult> RunFor<TResult>(this Task<TResult> task, TimeSpan timeout)
    {
        using var timeoutCancellationTokenSource = new CancellationTokenSource();

        var completedTask = await Task.WhenAny(task, Task.Delay(timeout, timeoutCancellationTokenSource.Token));
        if (completedTask == task)
        {
            // Cancelling ends the pending delay early, so its timer is not left running after the
            // task wins.
            timeoutCancellationTokenSource.Cancel();
            // Awaiting the finished task rethrows its own exception directly, not wrapped in an
            // AggregateException.
            return await task;
        }
        else
        {
            throw new TimeoutException("The operation has timed out.");
        }
    }

    public static async Task RunFor(this Task task, TimeSpan timeout)
    {
        using var timeoutCancellationTokenSource = new CancellationTokenSource();

        var completedTask = await Task.WhenAny(task, Task.Delay(timeout, timeoutCancellationTokenSource.Token));
        if (completedTask == task)
        {
            timeoutCancellationTokenSource.Cancel();
            await task;
            return;
        }
        else
        {
            throw new TimeoutException("The operation has timed out.");
        }
    }
}
