/*
 * Drives the main page: it counts registrations still waiting for upload, formats the last data
 * sync time and, for field managers and admins, lists each picker team leader with the time of
 * their most recently changed work order. Load and Sync share the inherited IsLoaded flag as a
 * busy lock. Sync returns at once while the flag is held, and Load instead records a reload
 * request that it runs after finishing. The first Load also runs one sync and then reloads, unless
 * upload sync is disabled in environment settings. Sync progress messages feed a short rolling Log
 * that is cleared five seconds after each successful sync.
 */
using FarmManagement.AppViewModels;
using FarmManagement.Business;
using FarmManagement.Business.Auth;
using FarmManagement.Business.Data;
using FarmManagement.Business.Model;
using FarmManagement.Core;
using FarmManagement.Models;
using FarmManagement.Models.Core;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Dispatching;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace FarmManagement.Views.Pages;

public class MainPageViewModel : BasicViewModel
{
    private readonly WorkOrderRegistrationHandler workOrderRegistrationHandler;
    private readonly IPopupHandler popupHandler;
    private readonly WorkOrderHandler workOrderHandler;
    private readonly ApplicationViewState applicationViewState;
    private readonly SynchronizationEngine synchronizationEngine;
    private readonly PersonDataHandler personDataHandler;
    private readonly AccountDataHandler accountDataHandler;
    private int _unsynchronizedRegistrationCount;
    private string _lastSyncTime;
    private bool _showRegistrationInfo;
    /// <summary>
    /// Cleared by the first Load that triggers the automatic sync, so that sync happens at most
    /// once per view model instance.
    /// </summary>
    private bool IsFirstLoad { get; set; } = true;
    private AuthenticationEngine authenticationEngine;
    private bool needsSync;
    private bool _showPickerInfo;

    public int UnsynchronizedRegistrationCount
    {
        get => _unsynchronizedRegistrationCount;
        set
        {
            _unsynchronizedRegistrationCount = value;
            // NeedsSync follows the count: 3 pending gives true and 0 gives false, and both
            // properties raise change notifications.
            NeedsSync = value > 0;
            OnPropertyChanged();
        }
    }

    public bool NeedsSync
    {
        get => needsSync;
        set
        {
            needsSync = value;
            OnPropertyChanged(nameof(NeedsSync));
        }
    }

    public bool ShowPickerInfo
    {
        get => _showPickerInfo;
        set
        {
            _showPickerInfo = value;
            OnPropertyChanged();
        }
    }

    public bool ShowRegistrationInfo
    {
        get => _showRegistrationInfo;
        set
        {
            _showRegistrationInfo = value;
            OnPropertyChanged();
        }
    }

    public ICommand SynchronizeCommand { get; set; }

    public string LastSyncTime
    {
        get => _lastSyncTime;
        set
        {
            _lastSyncTime = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Entries persist across loads and are matched by person Id, so each Load updates rows in
    /// place rather than rebuilding the list.
    /// </summary>
    public RangeObservableCollection<PickerChangeDateViewModel> TeamLeaderData { get; set; } = new();
    /// <summary>
    /// Newest message first, capped at five entries by AppendLog.
    /// </summary>
    public RangeObservableCollection<string> Log { get; set; } = new();

    /// <summary>
    /// Must be assigned before any sync completes, because DoSync and DoFullSync schedule the log
    /// clear through it.
    /// </summary>
    public IDispatcher Dispatcher { get; internal set; }
    /// <summary>
    /// Set when Load is called while another load or sync is running; the running Load consumes it
    /// once when done, so several requests collapse into one extra reload.
    /// </summary>
    private bool reloadRequested;

    public MainPageViewModel(
        WorkOrderRegistrationHandler workOrderRegistrationHandler,
        IPopupHandler popupHandler,
        WorkOrderHandler workOrderHandler,
        ApplicationViewState applicationViewState,
        SynchronizationEngine synchronizationEngine,
        PersonDataHandler personDataHandler,
        AccountDataHandler accountDataHandler,
        AuthenticationEngine authenticationEngine)
    {

        // Starts idle so the first Load and Sync pass their busy checks.
        IsLoaded = true;
        this.workOrderRegistrationHandler = workOrderRegistrationHandler;
        this.popupHandler = popupHandler;
        this.workOrderHandler = workOrderHandler;
        this.applicationViewState = applicationViewState;
        this.synchronizationEngine = synchronizationEngine;
        this.personDataHandler = personDataHandler;
        this.accountDataHandler = accountDataHandler;
        this.authenticationEngine = authenticationEngine;
        // Runs a sync then a reload; can-execute is always true, so repeated taps rely on the
        // IsLoaded guards, where a second Sync returns at once and a second Load is deferred.
        SynchronizeCommand = new Command(async () =>
        {
            try
            {
                // Awaited, so Load continues on the UI thread and its exceptions reach the catch.
                await Sync();
                await Load();
            }
            catch (Exception ex)
            {
                // Restores the idle state after a failure so later commands and loads are not
                // blocked.
                IsLoaded = true;
            }
        }, () => true);
    }

    internal async Task Load()
    {
        // A sync or another load holds the flag here, so the request is remembered instead of
        // dropped.
        if (!IsLoaded)
        {
            reloadRequested = true;
            return;
        }

        IsLoaded = false;
        try
        {
            this.UnsynchronizedRegistrationCount = (await this.workOrderRegistrationHandler.GetUnSynchronized()).Count();

            // Same-day syncs show only the time; older ones show date and time, both in 24-hour form.
            LastSyncTime = applicationViewState.Session.DataSychronizedTime.Date == DateTime.Now.Date ? applicationViewState.Session.DataSychronizedTime.ToString("HH:mm:ss") : applicationViewState.Session.DataSychronizedTime.ToString("dd-MM-yyy HH:mm:ss");

            ShowRegistrationInfo = UnsynchronizedRegistrationCount > 0;

            // Other roles skip the team leader lookup, leaving ShowPickerInfo at its previous
            // value, false unless set earlier.
            if (applicationViewState.CurrentUser.IsFieldManager || applicationViewState.CurrentUser.IsAdmin)
            {
                ShowPickerInfo = true;
                BusinessLayerResponse<IEnumerable<Account>> responses = await accountDataHandler.GetPickerTeamLeaders();

                if (responses.Success && responses.Response.Any())
                {
                    foreach (Account account in responses.Response)
                    {
                        // Accounts whose person lookup fails or returns nothing are left out of
                        // the list.
                        BusinessLayerResponse<Person> response = await personDataHandler.Get(account.PersonId);
                        if (response.Success && response.Response != null)
                        {
                            // Null means the leader has no last-changed work order, and
                            // GetValueOrDefault below turns that into DateTime.MinValue.
                            DateTime? dataChange = await GetLastLeaderSyncTime(account);

                            // Example: a row holding 10:00 is left alone when the new time is
                            // 09:00 and overwritten when it is 11:00, so the latest time wins when
                            // several accounts map to the same person.
                            PickerChangeDateViewModel date = TeamLeaderData.FirstOrDefault((d) => d.Id == response.Response.Id);

                            if (date == null)
                            {
                                date = new PickerChangeDateViewModel();
                                date.Id = response.Response.Id;
                                TeamLeaderData.Add(date);
                            }
                            else if (date.DateTime.Value > dataChange.GetValueOrDefault())
                            {
                                // We already have loaded a more recent data point
                                continue;
                            }

                            date.DateTime.Value = dataChange.GetValueOrDefault();
                            // Blank or whitespace-only names display as No-name.
                            date.Name = string.IsNullOrWhiteSpace(response.Response.Name) ? "No-name" : response.Response.Name;
                        }
                    }
                }
            }

            // IsLoaded is reset first because Sync refuses to run while it is false; the nested
            // Load then refreshes the counts and times from the synced data.
            if (IsFirstLoad && !EnvironmentSettings.DisableUploadSync)
            {
                IsFirstLoad = false;
                IsLoaded = true;
                await Sync();
                await Load();
            }
        }
        finally
        {
            // This is reached again after the nested Load above returns, so the outer call finishes
            // normally without looping; also after a failed data call, or every later load and
            // sync would return early.
            IsLoaded = true;
        }

        // Runs after the finally block, so the deferred reload sees IsLoaded true and proceeds.
        if (reloadRequested)
        {
            reloadRequested = false;
            await Load();
        }
    }

    /// <summary>
    /// Returns null when the leader has no last-changed work order, DateTime.MinValue when its
    /// Timestamp is 0, and otherwise the Timestamp read as Unix milliseconds as a UTC clock time;
    /// for example 1500 gives one and a half seconds past the Unix epoch.
    /// </summary>
    private async Task<DateTime?> GetLastLeaderSyncTime(Account leader)
    {
        BusinessLayerResponse<WorkOrder> response = await workOrderHandler.GetLastChangedForLeader(leader);
        if (response.Response != null)
        {
            WorkOrder workOrder = response.Response;
            if (workOrder.Timestamp == 0) {
                return DateTime.MinValue;
            }
            return DateTimeOffset.FromUnixTimeMilliseconds(workOrder.Timestamp).DateTime;
        }
        return null;
    }

    private async Task Sync()
    {
        // Unlike Load, a sync requested while busy is dropped rather than queued.
        if (!IsLoaded) return;
        try
        {
            IsLoaded = false;
            // The session state decides between a full and a default sync.
            if (applicationViewState.ShouldDoFullDataSync())
            {
                await DoFullSync();
            }
            else
            {
                await DoSync();
            }
        }
        catch (Exception ex)
        {
            // Failures are shown to the user and not rethrown, so callers go on to Load.
            await popupHandler.Notify("error", ex.Message);
        }
        finally
        {
            IsLoaded = true;
        }
    }

    private async Task DoFullSync()
    {
        await synchronizationEngine.StartFullSync(AppendLog);
        // Clears the log five seconds after the sync completes; a failed sync never reaches this
        // line, so its messages stay.
        Dispatcher.DispatchDelayed(TimeSpan.FromSeconds(5), () => Log.Clear());
    }

    private async Task DoSync()
    {
        await synchronizationEngine.StartDefaultSync(AppendLog);
        Dispatcher.DispatchDelayed(TimeSpan.FromSeconds(5), () => Log.Clear());
    }
    /// <summary>
    /// Keeps the newest five messages: with a, b, c, d, e shown, message f yields f, a, b, c, d.
    /// </summary>
    private void AppendLog(string message)
    {
        var existingItems = Log.Take(4).ToList();
        Log.Clear();
        existingItems.Insert(0, message);
        Log.AddRange(existingItems);
    }
    /// <summary>
    /// Set all timestamps for synchronization to Release date
    /// Meaning that all data should be synchronized again
    /// </summary>
    internal async Task ReloadData()
    {
        // Resetting every sync time to DateTime.MinValue makes the session look as if nothing had
        // been synchronized before Sync runs.
        applicationViewState.Session.RawRegistrationSyncTime = DateTime.MinValue;
        applicationViewState.Session.RawPersonWorkSyncTime = DateTime.MinValue;
        applicationViewState.Session.RawWorkOrderSyncTime = DateTime.MinValue;
        applicationViewState.Session.DataSychronizedTime = DateTime.MinValue;
        applicationViewState.Session.SychronizedTime = DateTime.MinValue;
        await Sync();
        await Load();
    }
}
