/*
 * Contract for dispatching synchronous or asynchronous actions only when a dispatch is required.
 */
namespace FarmManagement.Core;

public interface ISafeDispatcher
{
    void DispatchIfRequired(Action action);
    Task DispatchAsyncIfRequired(Func<Task> action);
}
