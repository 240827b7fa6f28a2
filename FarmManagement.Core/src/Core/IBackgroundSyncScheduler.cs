/*
 * Contract for scheduling background sync, with a completion event and a stop.
 */
namespace FarmManagement.Core;

public interface IBackgroundSyncScheduler : IDisposable
{
    event EventHandler Completed;

    void EnsureScheduled(bool runOnce = false);

    void Stop();
}
