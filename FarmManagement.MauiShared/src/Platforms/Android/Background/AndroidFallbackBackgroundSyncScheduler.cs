/*
 * A timer-based background sync. Once EnsureScheduled starts it, the timer calls the
 * initialization engine's TimedSynchronize every minute and then raises Completed. Stop and
 * Dispose ask the engine to stop synchronizing, ignoring any error, and then halt or release the
 * timer.
 */
using FarmManagement.Business;
using FarmManagement.Core;
using FarmManagement.Core.DotNetExtensions;
using System.Timers;
namespace FarmManagement.Platforms.Android.Background
{
    public class AndroidFallbackBackgroundSyncScheduler: IBackgroundSyncScheduler, IDisposable
    {
        private readonly System.Timers.Timer syncTimer;

        private readonly InitializationEngine initializationEngine;

        private const int syncIntervalMinutes = 1;

        private bool hasRun = false;

        public event EventHandler Completed;

        public AndroidFallbackBackgroundSyncScheduler(InitializationEngine initializationEngine)
        {
            this.initializationEngine = initializationEngine;

            this.syncTimer = new System.Timers.Timer();

            // One minute becomes an Interval of 60000 ms. System.Timers.Timer repeats by default,
            // so Run fires on a thread-pool thread every interval.
            syncTimer.Interval = TimeSpan.FromMinutes(syncIntervalMinutes).TotalMilliseconds;

            syncTimer.Elapsed += SyncTimer_Elapsed;

            // The timer starts stopped, so nothing runs until EnsureScheduled.
            syncTimer.Stop();
        }

        private async void SyncTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            await this.Run();
        }

        private async Task Run()
        {
            this.hasRun = true;

            await initializationEngine.TimedSynchronize();

            // Raised on the timer's thread after the sync completes, so UI handlers must dispatch
            // to the main thread themselves.
            Completed?.Invoke(this, EventArgs.Empty);
        }

        public void EnsureScheduled(bool runOnce = false)
        {
            // When DisableUploadSync is set, nothing starts. Repeated calls leave a single running
            // timer.
            if (!EnvironmentSettings.DisableUploadSync)
            {
                syncTimer.Start();
            }
        }
        public void Stop()
        {
            try {  initializationEngine.StopSynchronization(); } catch (Exception e) 
            {
            }

            syncTimer.Stop();
        }

        public void Dispose()
        {
            try { initializationEngine.StopSynchronization(); } catch (Exception) 
            {
            }
            try
            {
                syncTimer.Dispose();
            }
            catch { }
        }
    }
}
