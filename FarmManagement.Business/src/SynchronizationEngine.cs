/*
 * Coordinates syncing of local farm records with the cloud: settings, accounts and people, harvest
 * locations and sectors, plant sources, relations, boxes, crops, crop cycles and error logs go
 * through the handlers one by one, while bulk data goes through the part synchronization handler.
 * Each public sync entry point reads server time and pulls stored sync times that lie ahead of it
 * back into the past. It then syncs settings, syncs data, and saves the new timestamps in the
 * session. A nullable token field acts as a shared busy flag so overlapping syncs can be refused
 * or interrupted. Settings syncs also enforce a minimum app version and run one-off catch-up
 * fetches after an upgrade.
 */
using System.Reflection;
using FarmManagement.Core;
using FarmManagement.Business.Data;
using FarmManagement.Business.Data.Plants;
using FarmManagement.Business.Interfaces;
using FarmManagement.Core.Exceptions;
using FarmManagement.Business.Model;
using FarmManagement.Business.Auth;
using FarmManagement.Core.Language;
using FarmManagement.Models.Core;
using FarmManagement.Service.Interfaces.Authentication;


namespace FarmManagement.Business
{
    public class SynchronizationEngine : IDisposable
    {
        private readonly BusinessSettingsHandler businessSettings;
        private readonly AuthenticationEngine authenticationEngine;
        private readonly IServerTimeService serverTimeHandler;
        private readonly RelationHandler relationHandler;
        private readonly BoxHandler boxHandler;
        private readonly AccountDataHandler accountDataHandler;
        private readonly PlantSourceHandler plantSourceHandler;
        private readonly PersonDataHandler personDataHandler;
        private readonly INotificationCenter notificationCenter;
        readonly ISessionDataService sessionDataService;
        private readonly CropHandler cropHandler;
        private readonly CropCycleHandler cropCycleHandler;
        private readonly ErrorLogHandler errorLogHandler;
        private readonly HarvestLocationHandler harvestLocationHandler;
        private readonly HarvestSectorHandler harvestSectorHandler;
        /// <summary>
        /// Its Session holds the required online version, the last synced app version, and the two
        /// sync timestamps that every entry point reads and advances.
        /// </summary>
        private readonly ApplicationViewState applicationViewState;
        private readonly IOnlineVersionLoader onlineVersionLoader;
        private readonly IApplicationControl applicationControl;
        private readonly INetworkState networkState;
        /// <summary>
        /// Handles the bulk data part of syncing (incremental and full data, data prep, upload-only
        /// and its own busy state); this class only forwards to it.
        /// </summary>
        private readonly IApplicationPartSynchronizationHandler applicationPartSyncHandler;
        /// <summary>
        /// Non-null while a sync started here is running, so it doubles as the busy flag checked by
        /// HasCancelationToken and IsBusy; each entry point clears it when done.
        /// </summary>
        CancellationToken? currentCancelationToken = null;
        /// <summary>
        /// Shared by every sync; each run takes its Token, and StopAll cancels this one source for
        /// all of them and replaces it.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
        private bool disposedValue;

        /// <summary>
        /// Only stores the injected dependencies; no work or network access happens until a sync
        /// method is called.
        /// </summary>
        public SynchronizationEngine(BusinessSettingsHandler businessSettings, AuthenticationEngine authenticationEngine,
            IServerTimeService serverTimeHandler, RelationHandler relationHandler, BoxHandler boxHandler,
            AccountDataHandler accountDataHandler, PlantSourceHandler plantSourceHandler, PersonDataHandler personDataHandler,
            INotificationCenter notificationCenter, ISessionDataService sessionDataService, CropHandler cropHandler, CropCycleHandler cropCycleHandler,
            ErrorLogHandler errorLogHandler, HarvestLocationHandler harvestLocationHandler, HarvestSectorHandler harvestSectorHandler, ApplicationViewState viewState,
            IOnlineVersionLoader onlineVersionLoader, IApplicationControl applicationControl, INetworkState networkState, IApplicationPartSynchronizationHandler applicationPartSyncHandler)
        {
            this.businessSettings = businessSettings;
            this.authenticationEngine = authenticationEngine;
            this.serverTimeHandler = serverTimeHandler;
            this.relationHandler = relationHandler;
            this.boxHandler = boxHandler;
            this.accountDataHandler = accountDataHandler;
            this.plantSourceHandler = plantSourceHandler;
            this.personDataHandler = personDataHandler;
            this.notificationCenter = notificationCenter;
            this.sessionDataService = sessionDataService;
            this.cropHandler = cropHandler;
            this.cropCycleHandler = cropCycleHandler;
            this.errorLogHandler = errorLogHandler;
            this.harvestLocationHandler = harvestLocationHandler;
            this.harvestSectorHandler = harvestSectorHandler;
            this.applicationViewState = viewState;
            this.onlineVersionLoader = onlineVersionLoader;
            this.applicationControl = applicationControl;
            this.networkState = networkState;
            this.applicationPartSyncHandler = applicationPartSyncHandler;
        }

        private bool HasCancelationToken()
        {
            return currentCancelationToken != null;
        }

        /// <summary>
        /// Forwards to the part handler; the returned time is the point the next incremental data
        /// sync should start from, or null when there is none, and the callback receives a message
        /// together with a date.
        /// </summary>
        public async Task<DateTime?> SynchronizeData(DateTime currentTime,
            DateTime? startAt = null, Action<string, DateTime>? callback = null)
        {
            return await this.applicationPartSyncHandler.SynchronizeData(currentTime, startAt, callback);
        }

        public async Task SynchronizeFullData(DateTime currentTime,
            Action<string>? callback = null)
        {
            await this.applicationPartSyncHandler.SynchronizeFullData(currentTime, callback);
        }

        /// <summary>
        /// Returns false at once if a sync holds the flag; otherwise it claims the flag, enforces
        /// the minimum version, then syncs settings, and the finally block always releases the
        /// flag. Returns true only when the settings were synced.
        /// </summary>
        public async Task<bool> SynchronizeSettings(DateTime syncTime, DateTime startAt, Action<string>? callback = null)
        {
            if (HasCancelationToken()) return false;

            currentCancelationToken = cancellationTokenSource.Token;
            try
            {
                var onlineVersion = await this.onlineVersionLoader.GetOnlineRequiredVersion();
                // A null result keeps the value already in the session, so a previously fetched
                // minimum version is still enforced when the lookup yields nothing.
                if (onlineVersion != null)
                {
                    this.applicationViewState.Session.OnlineRequiredVersion = onlineVersion;
                }
                // Example: a stored required version of 2.1 against a build id below 2.1 shows the
                // update alert and exits; an unparsable string skips the check.
                if (this.applicationViewState.Session.OnlineRequiredVersion != null
                    && Version.TryParse(this.applicationViewState.Session.OnlineRequiredVersion, out Version? newAppVersion)
                    && newAppVersion > VersionNumberHelper.GetBuildId())
                {
                    await notificationCenter.Alert(Strings.ERROR_UpdateRequired);
                    this.applicationControl.Exit();
                }

                // StopAll may have cleared the flag while the version check was awaited; in that
                // case the settings sync is skipped.
                if (this.currentCancelationToken != null)
                {
                    await DoSynchronizeSettings(this.currentCancelationToken.Value, syncTime, startAt, callback);
                    return true;
                }
            }            
            catch (Exception)
            {
                try
                {
                    // Any failure above leads to one attempt to refresh authentication; only if
                    // the refresh succeeded and reported true is the settings sync retried once,
                    // and a second failure is swallowed.
                    var response = await this.authenticationEngine.RefreshAuthentication(false);
                    if (response.Success && response.Response)
                    {
                        await DoSynchronizeSettings(this.currentCancelationToken!.Value, syncTime, startAt, callback);
                        return true;
                    }
                }
                catch (Exception) { }
            }
            finally
            {
                currentCancelationToken = null;
            }
            return false;
        }

        /// <summary>
        /// Throws NoInternetException when offline, which the default and no-callback syncs
        /// deliberately leave out of the error log.
        /// </summary>
        private async Task DoSynchronizeSettings(CancellationToken cancelationToken, DateTime syncTime, DateTime startAt, Action<string>? callback = null)
        {
            if (!await this.networkState.HasInternet()) { throw new NoInternetException(); }

            if (callback == null)
            {
                // Without a caller-supplied callback, progress messages go to the notification
                // center.
                callback = (string msg) => { this.notificationCenter.Message(msg); };
            }
            // The version catch-up runs before any handler syncs, so data that older builds left
            // behind is pulled in first.
            await CheckVersionSpecificFixes();
            // Handlers are awaited strictly in this order; an exception from any of them stops the
            // rest and propagates to the caller.
            await this.businessSettings.SyncChanges(cancelationToken, startAt, syncTime, callback: callback);
            await this.accountDataHandler.SyncChanges(cancelationToken, startAt, syncTime, callback: callback);
            await this.personDataHandler.SyncChanges(cancelationToken, startAt, syncTime, callback: callback);
            await this.harvestLocationHandler.SyncChanges(cancelationToken, startAt, syncTime, callback: callback);
            await this.harvestSectorHandler.SyncChanges(cancelationToken, startAt, syncTime, callback: callback);
            await this.plantSourceHandler.SyncChanges(cancelationToken, startAt, syncTime, callback: callback);
            await this.relationHandler.SyncChanges(cancelationToken, startAt, syncTime, callback: callback);
            await this.boxHandler.SyncChanges(cancelationToken, startAt, syncTime, callback: callback);
            await this.cropHandler.SyncChanges(cancelationToken, startAt, syncTime, callback: callback);
            await this.cropCycleHandler.SyncChanges(cancelationToken, startAt, syncTime, callback: callback);
            await this.errorLogHandler.SyncChanges(cancelationToken, startAt, syncTime, callback: callback);
        }

        /// <summary>
        /// Compares the executing assembly version with the last synced version in the session and
        /// records the current one. Example: last synced "1.0.51" and current 1.0.60 runs the crop
        /// cycle catch-up and stores "1.0.60". A missing or unparsable value counts as 1.0.50, so
        /// the catch-up runs too.
        /// </summary>
        private async Task CheckVersionSpecificFixes()
        {
            Version? currentVersion = Assembly.GetExecutingAssembly().GetName().Version;
            if (currentVersion == null) return;
            Version? lastSyncedVersion;
            Version.TryParse(this.applicationViewState.Session.LastSyncVersion, out lastSyncedVersion);

            if (lastSyncedVersion == null || currentVersion > lastSyncedVersion)
            {
                lastSyncedVersion ??= new Version(1,0,50);
                
                // Fix for version up until 1.0.52, where not all crop cycle might have been synced yet, 
                if (lastSyncedVersion <= new Version(1,0,51))
                {
                    await EnsureAllCropCyclesAreSynced();
                }
            }

            // Stored even when no fix ran, so the catch-up happens only once per upgrade past
            // 1.0.51.
            this.applicationViewState.Session.LastSyncVersion = currentVersion.ToString(3);
        }

        /// <summary>
        /// Fetches crop cycles and harvest sectors from cloud over the whole range from
        /// DateTime.MinValue to one day past local now, ignoring stored sync times. Its own token
        /// source is never cancelled, so StopAll does not interrupt it.
        /// </summary>
        private async Task EnsureAllCropCyclesAreSynced()
        {
            var cancellationTokenSource = new CancellationTokenSource();
            await this.cropCycleHandler.GetChangesFromCloud(cancellationTokenSource.Token, DateTime.MinValue, DateTime.Now.AddDays(1));
            await this.harvestSectorHandler.GetChangesFromCloud(cancellationTokenSource.Token, DateTime.MinValue, DateTime.Now.AddDays(1));
        }
          

        /// <summary>
        /// When offline this returns silently rather than throwing. With pushOnly set, it only
        /// uploads local account and person changes; otherwise it does a two-way sync within the
        /// given window.
        /// </summary>
        private async Task DoSynchronizeAccounts(CancellationToken cancellationToken, DateTime syncTime, DateTime startAt, bool pushOnly = false, Action<string>? callback = null)
        {
            if (await this.networkState.HasInternet())
            {
                // A missing callback becomes a no-op so the handlers always receive one.
                callback ??= ((string msg) => { });

                if (pushOnly)
                {
                    await this.accountDataHandler.PushChangesToCloud(cancellationToken, callback: callback);
                    await this.personDataHandler.PushChangesToCloud(cancellationToken, callback: callback);
                }
                else
                {
                    await this.accountDataHandler.SyncChanges(cancellationToken, startAt, syncTime, callback: callback);
                    await this.personDataHandler.SyncChanges(cancellationToken, startAt, syncTime, callback: callback);
                }
            }
        }

        /// <summary>
        /// Cancels the shared source, which every running sync's token comes from, puts a fresh
        /// one in its place for later syncs, and clears the busy flag so IsBusy reports false at
        /// once.
        /// </summary>
        public void StopAll()
        {
            this.cancellationTokenSource?.Cancel();
            this.cancellationTokenSource = new CancellationTokenSource();
            currentCancelationToken = null;
        }

        /// <summary>
        /// Stops running syncs only when disposing is true; disposedValue makes repeated calls do
        /// nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    this.StopAll();
                }


                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Reports busy if either a sync started here holds the flag or the part handler reports
        /// its own work in progress.
        /// </summary>
        internal bool IsBusy()
        {
            return HasCancelationToken() || this.applicationPartSyncHandler.IsBusy();
        }

        /// <summary>
        /// Does a full sync, which includes pushing all the data to cloud first before continuing with the last known data time sync timestamp.
        /// </summary>
        /// <returns></returns>
        public async Task StartFullSync(Action<string> appendLog)
        {
            // Refuses to start while another sync holds the flag.
            if (HasCancelationToken()) return;

            currentCancelationToken = cancellationTokenSource.Token;
            try
            {
                var currentTime = await this.serverTimeHandler.GetServerTime();
                if (currentTime != null)
                {
                    // Settings are synced from the last settings time up to server time, then the
                    // complete data set is synced. Only afterwards are both timestamps set to
                    // server time and saved, so a failure anywhere leaves the saved times
                    // unchanged.
                    EnsureSyncTimesAreInThePast(currentTime.Value);
                    // Sync settings                
                    await DoSynchronizeSettings((CancellationToken)currentCancelationToken, currentTime.Value, applicationViewState.Session.SychronizedTime, appendLog);
                    // Sync data
                    await SynchronizeFullData(currentTime.Value, appendLog);
                    // Save current time stamp for current sync
                    applicationViewState.Session.SychronizedTime = currentTime.Value;
                    applicationViewState.Session.DataSychronizedTime = currentTime.Value;
                    await this.sessionDataService.Save(applicationViewState.Session, false);
                }
                else
                {
                    // A null server time is treated as being offline, and nothing is synced or
                    // saved.
                    appendLog("no internet");
                }
            }
            catch (Exception)
            {

            }

            // The catch swallows every exception, so this reset is always reached.
            currentCancelationToken = null;
        }

        /// <summary>
        /// Does a default sync, which publishes all the data first before continuing from the last known data time sync onwards , if any data is available to be pushed first
        /// </summary>
        /// <returns></returns>
        public async Task StartDefaultSync(Action<string> appendLog)
        {
            // Unlike the other entry points, this one does not return when busy. It cancels the
            // running sync through StopAll and then claims the flag itself.
            if (this.HasCancelationToken())
            {
                this.StopAll();
            }
            this.currentCancelationToken = this.cancellationTokenSource.Token;            
            try
            {
                // PrepData runs before server time is read.
                await this.applicationPartSyncHandler.PrepData();
                var currentTime = await this.serverTimeHandler.GetServerTime();
                if (currentTime != null)
                {
                    EnsureSyncTimesAreInThePast(currentTime.Value);
                    // Sync settings                
                    await DoSynchronizeSettings((CancellationToken)currentCancelationToken, currentTime.Value, applicationViewState.Session.SychronizedTime, appendLog!);
                    // Set before the data sync; it is persisted only by the Save below, so if the
                    // data sync throws, the new value stays in memory without being saved here.
                    applicationViewState.Session.SychronizedTime = currentTime.Value;
                    // Sync data
                    var synctime = await SynchronizeData(currentTime.Value,
                        applicationViewState.Session.DataSychronizedTime,
                        (s, d) => appendLog(d.ToString("dd-MM-yyyy") + " - " + s));
                    // A null result leaves the previous data time, so the next run resumes from
                    // the same point. The log callback receives lines of the form "dd-MM-yyyy -
                    // message".
                    if (synctime != null)
                        applicationViewState.Session.DataSychronizedTime = synctime!.Value;
                    // Save current time stamp for current sync
                    await this.sessionDataService.Save(applicationViewState.Session, false);
                }
                else
                {
                    appendLog("no internet");
                }
            }
            catch (Exception ex)
            {
                // Offline failures are expected and go unlogged; every other exception is sent to
                // the error log handler.
                if (ex is not NoInternetException)
                    await this.errorLogHandler.Log(ex);
            }

            this.currentCancelationToken = null;
        }

        /// <summary>
        /// Same flow as the default sync, but it returns when busy, passes no callbacks (so
        /// settings messages go to the notification center and data messages are dropped), and
        /// reports nothing when server time is unavailable.
        /// </summary>
        public async Task StartSyncNoCallback()
        {
            if (HasCancelationToken()) return;

            currentCancelationToken = cancellationTokenSource.Token;
            try
            {
                await applicationPartSyncHandler.PrepData();
                var currentTime = await this.serverTimeHandler.GetServerTime();
                if (currentTime != null)
                {
                    EnsureSyncTimesAreInThePast(currentTime.Value);
                    // Sync settings                
                    await DoSynchronizeSettings((CancellationToken)currentCancelationToken, currentTime.Value, applicationViewState.Session.SychronizedTime);
                    // Sync data
                    var synctime = await SynchronizeData(currentTime.Value, null, null);
                    // Save current time stamp for current sync
                    applicationViewState.Session.SychronizedTime = currentTime.Value;
                    if (synctime != null)
                        applicationViewState.Session.DataSychronizedTime = synctime!.Value;
                    await this.sessionDataService.Save(applicationViewState.Session, false);
                }
            }
            catch (Exception ex)
            {
                if (ex is not NoInternetException)
                    await this.errorLogHandler.Log(ex);
            }

            currentCancelationToken = null;
        }

        /// <summary>
        /// Check if the synchronization has been out of sync from the beginning
        /// </summary>
        private void EnsureSyncTimesAreInThePast(DateTime currentTime)
        {
            if (applicationViewState.Session.DataSychronizedTime > currentTime)
                applicationViewState.Session.DataSychronizedTime = currentTime.AddDays(-1);
            if (applicationViewState.Session.SychronizedTime > currentTime)
                applicationViewState.Session.SychronizedTime = currentTime.AddDays(-1);
        }

        /// <summary>
        /// Syncs the accounts without setting a global state.
        /// This should only be used in cases where this is isolated within the current operation, such as resetting a password.
        /// Do NOT use this as part of a normal sync operation, as this will cause a bunch of issues with the global state and other sync operations.
        /// This is because this method does not set or check any global state, so if there is a normal sync operation happening at the same time, both will start and run concurrently, potentially causing data corruption
        /// </summary>
        internal async Task SyncAccountsNoState()
        {
            var cancellationTokenSource = new CancellationTokenSource();
            await this.accountDataHandler.SyncChanges(cancellationTokenSource.Token, DateTime.MinValue, DateTime.Now.AddDays(1));
            await this.personDataHandler.SyncChanges(cancellationTokenSource.Token, DateTime.MinValue, DateTime.Now.AddDays(1));
        }

        /// <summary>
        /// Syncs the settings without setting a global state.
        /// This should only be used in cases where this is isolated within the current operation, such as resetting a password.
        /// Do NOT use this as part of a normal sync operation, as this will cause a bunch of issues with the global state and other sync operations.
        /// This is because this method does not set or check any global state, so if there is a normal sync operation happening at the same time, both will start and run concurrently, potentially causing data corruption.
        /// </summary>
        /// <returns></returns>
        internal async Task SyncSettingsNoState()
        {
            await this.SynchronizeSettings(DateTime.Now.AddDays(1), DateTime.MinValue);
        }

        /// <summary>
        /// Has no busy check of its own and relies on SynchronizeSettings for that. The settings
        /// timestamp is advanced and saved only when that method reports the settings synced.
        /// </summary>
        internal async Task StartSettingsSync()
        {
            var currentTime = await this.serverTimeHandler.GetServerTime();
            if (currentTime != null)
            {
                EnsureSyncTimesAreInThePast(currentTime.Value);
                // Sync settings                
                if (!await SynchronizeSettings(currentTime.Value, applicationViewState.Session.SychronizedTime)) return;
                applicationViewState.Session.SychronizedTime = currentTime.Value;                
                await this.sessionDataService.Save(applicationViewState.Session, false);
            }
        }

        /// <summary>
        /// Delegates directly to the part handler, without touching the busy flag or session
        /// timestamps; the task ends when the uploads have ended, and fails when one of them failed.
        /// </summary>
        public async Task UploadDataOnly()
        {
            await this.applicationPartSyncHandler.UploadDataOnly();
        }
    }
}
