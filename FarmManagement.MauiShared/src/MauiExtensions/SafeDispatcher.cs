/*
 * Runs an action on the UI thread. It goes through the current Shell page's dispatcher only when
 * the caller is on another thread, and otherwise invokes the action directly.
 */
using FarmManagement.Core;
namespace FarmManagement.MauiExtensions
{
    public class SafeDispatcher : ISafeDispatcher
    {
        public void DispatchIfRequired(Action action)
        {
            if (Shell.Current.CurrentPage.Dispatcher.IsDispatchRequired)
            {
                Shell.Current.CurrentPage.Dispatcher.Dispatch(action);
            }
            else
            {
                action.Invoke();
            }
        }

        /// <summary>
        /// Awaits the dispatched task, so the caller resumes only after the work has finished on
        /// the UI thread.
        /// </summary>
        public async Task DispatchAsyncIfRequired(Func<Task> action)
        {
            if (Shell.Current.CurrentPage.Dispatcher.IsDispatchRequired)
            {
                await Shell.Current.CurrentPage.Dispatcher.DispatchAsync(action);
            }
            else
            {
                await action.Invoke();
            }
        }
    }
}
