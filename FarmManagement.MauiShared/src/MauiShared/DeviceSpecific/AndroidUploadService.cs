/*
 * Each start command resolves the background sync scheduler from AppCore and asks it to ensure a
 * schedule. It returns Sticky, so Android re-creates the service after killing it, and that start
 * command schedules again.
 */
using Android.App;
using Android.Content;
using FarmManagement.Core;

namespace FarmManagement.MauiShared.UploadForegroundService
{
    /// <summary>Keeps the background synchronization (upload) scheduled while the app runs.</summary>
    [Android.App.Service]
    public class AndroidUploadService : Android.App.Service
    {
        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            AppCore.Get<IBackgroundSyncScheduler>().EnsureScheduled();

            return StartCommandResult.Sticky;
        }
    }
}
