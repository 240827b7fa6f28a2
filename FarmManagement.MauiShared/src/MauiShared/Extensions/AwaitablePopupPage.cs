/*
 * Runs a popup as an awaitable call: ShowAsync pushes the page through Mopups and waits on a
 * TaskCompletionSource that Close or OnDisappearing completes. Only the first completion counts,
 * because both use TrySetResult.
 */
using FarmManagement.Core;
using Mopups.Pages;
using Mopups.Services;

namespace FarmManagement.MauiShared.Extensions
{
    /// <summary>
    /// A popup page that is shown with ShowAsync and hands the value given to Close to the awaiting
    /// caller. A popup removed another way (background click) gives the default value.
    /// </summary>
    public class AwaitablePopupPage : PopupPage, IAwaitablePopupPage
    {
        /// <summary>
        /// Holds the pending result only while the popup is showing; Close sets it to null before
        /// removing the page.
        /// </summary>
        private TaskCompletionSource<object> result;

        public async Task<T> ShowAsync<T>()
        {
            // A new source on every show, so a reused page never returns an earlier result.
            result = new TaskCompletionSource<object>();
            // Taken before the push, so this call still awaits its own task after Close has set
            // the field to null.
            var task = result.Task;

            BeforeShowAsync();

            await MopupService.Instance.PushAsync(this);

            AfterShowAsync();

            // A result that is null or not a T gives default(T); a dismissed ShowAsync<bool>
            // returns false.
            return await task is T value ? value : default;
        }

        public Task ShowAsync()
        {
            return ShowAsync<object>();
        }

        protected virtual void BeforeShowAsync()
        {
        }

        protected virtual void AfterShowAsync()
        {
        }

        public void Close()
        {
            Close(null);
        }

        public async void Close(object value)
        {
            var pending = result;

            // Set to null before RemovePageAsync, so OnDisappearing, which removal raises, does
            // not complete the task with null first.
            result = null;

            // Skips the removal when the page is already off the Mopups stack.
            if (MopupService.Instance.PopupStack.Contains(this))
            {
                await MopupService.Instance.RemovePageAsync(this);
            }

            pending?.TrySetResult(value);
        }

        protected override bool OnBackgroundClicked()
        {
            if (CloseWhenBackgroundIsClicked)
            {
                // Goes through Close, so the caller receives null.
                Close();
            }

            return false;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Covers removal that bypassed Close; after Close the field is already null.
            result?.TrySetResult(null);
        }
    }
}
