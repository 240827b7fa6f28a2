/*
 * Backs the page that lists the signed-in user's work orders. LoadData reads business settings,
 * fetches the orders, turns each into a display row through BuildViewModel, and sorts and filters
 * them into the bound WorkOrders collection on the dispatcher. IsLoaded and loadRequested work
 * together as a guard, so a load requested while another is running becomes one extra LoadWork
 * pass at the end of that run. Toggling ShowFinished, resuming, and closing the details popup all
 * trigger a reload. The remaining members give popups and the page lookups, saves and change
 * alerts.
 */
using FarmManagement.Business;
using FarmManagement.Business.Data;
using FarmManagement.Business.Helpers;
using FarmManagement.Business.Interfaces;
using FarmManagement.Core;
using FarmManagement.Core.DotNetExtensions;
using FarmManagement.Core.Language;
using FarmManagement.FruitApp.ViewModels;
using FarmManagement.Models;
using FarmManagement.Models.Core;
using FarmManagement.MauiExtensions;
using FarmManagement.Views.PopUps;
using FarmManagement.Views.PopUps.Work;

namespace FarmManagement.Views.Pages.Work;

public class MyWorkPageViewModel : PageViewModel
{
    /// <summary>
    /// Device preference key, read and written by SetSortingPreferences with "Number" as the
    /// fallback value.
    /// </summary>
    private const string SortByConfigName = "SortWorkersBy";
    private readonly WorkOrderHandler workOrderHandler;
    private readonly ApplicationViewState applicationViewState;
    private readonly HarvestSectorHandler harvestSectorHandler;
    private readonly HarvestLocationHandler harvestLocationHandler;
    private readonly BusinessSettingsHandler businessSettingsService;
    private readonly HarvestOrderHandler harvestOrderHandler;
    private readonly PersonDataHandler personDataHandler;
    private readonly AccountDataHandler accountDataService;
    private readonly WorkProcessor workOrderProcessor;
    private readonly CropCycleHandler cropCycleHandler;
    private readonly WorkOrderStatisticsBuilder workOrderStatisticsHandler;
    private readonly BoxHandler boxHandler;
    private readonly CropHandler cropHandler;
    private readonly INotificationCenter notificationCenter;
    private readonly IPopupHandler popupHandler;
    private readonly IDevicePreferenceHandler devicePreferenceHandler;
    private readonly SynchronizationEngine synchronizationEngine;
    private readonly ErrorLogHandler errorLogHandler;
    private readonly IResourceColors resourceColors;
    public string ActiveDate { get => activeDate; set { activeDate = value; OnPropertyChanged(); } }
    /// <summary>
    /// Set only by Open, so it holds the last details popup created, or null before any is opened.
    /// </summary>
    public MyWorkPageDetails ActivePopup { get; private set; }
    public BusinessSettings Settings { get; private set; }
    public MauiCollection<WorkOrderReadView> WorkOrders { get; set; } = new();        
    public Observable<bool> ShowFinished { get; set; } = new();
    public Observable<bool> ShowNewButton { get; set; } = new();
    private string activeDate;
    /// <summary>
    /// Set when a load is asked for while another is in progress, and read at the end of that run
    /// to do one more LoadWork.
    /// </summary>
    private bool loadRequested;

    public MyWorkPageViewModel(WorkOrderHandler workOrderService, ApplicationViewState viewState, HarvestSectorHandler harvestSectorHandler,
        HarvestLocationHandler harvestLocationHandler, BusinessSettingsHandler businessSettingsService, HarvestOrderHandler harvestOrderHandler, 
        PersonDataHandler employeeDataService, AccountDataHandler accountDataService,
        WorkProcessor workOrderProcessor, CropCycleHandler cropCycleHandler, WorkOrderStatisticsBuilder workOrderStatisticsHandler,
        BoxHandler boxHandler, CropHandler cropHandler, INotificationCenter notificationCenter, IPopupHandler popupHandler,
        IDevicePreferenceHandler devicePreferenceHandler, SynchronizationEngine synchronizationEngine,
        ErrorLogHandler errorLogHandler, IResourceColors resourceColors, ISafeDispatcher safeDispatcher) : base(safeDispatcher)
    {
        this.workOrderHandler = workOrderService;
        this.applicationViewState = viewState;
        this.harvestSectorHandler = harvestSectorHandler;
        this.harvestLocationHandler = harvestLocationHandler;
        this.businessSettingsService = businessSettingsService;
        this.harvestOrderHandler = harvestOrderHandler;
        this.personDataHandler = employeeDataService;
        this.accountDataService = accountDataService;
        this.workOrderProcessor = workOrderProcessor;
        this.cropCycleHandler = cropCycleHandler;
        this.workOrderStatisticsHandler = workOrderStatisticsHandler;
        this.boxHandler = boxHandler;
        this.cropHandler = cropHandler;
        this.notificationCenter = notificationCenter;
        this.popupHandler = popupHandler;
        this.devicePreferenceHandler = devicePreferenceHandler;
        this.synchronizationEngine = synchronizationEngine;
        this.errorLogHandler = errorLogHandler;
        this.resourceColors = resourceColors;
        // Closed orders are hidden or shown only while rows are built and sorted, so a change to
        // ShowFinished needs a full reload to take effect.
        ShowFinished.Changed += ShowFinished_Changed;
    }

    private void ShowFinished_Changed(object sender, EventArgs e)
    {
        Load();
    }

    public async Task Load(bool initialLoad = false)
    {
        LoadData(initialLoad);
    }

    private async Task LoadData(bool initialLoad = false)
    {
        // Runs only if no load is in progress (IsLoaded true) or if initialLoad forces it. Any
        // other call just records a pending request for the running load to handle.
        if (IsLoaded || initialLoad)
        {
            IsLoaded = false;
            try
            {
                var settingsResult = await businessSettingsService.GetFirstOrDefault();
                if (!settingsResult.Success)
                {
                    // Throwing sends a settings failure to the catch below, which logs it and
                    // skips loading the work. IsLoaded is still set back to true afterwards.
                    throw settingsResult.Error;
                }
                Settings = settingsResult.Response;
                // Day-month-year, with a two-digit day and month separated by dashes.
                ActiveDate = applicationViewState.ActiveDate.ToString("dd-MM-yyyy");
                await LoadWork();
                // The check for unfinished past work days only happens when the active date is the
                // local today. Its result is handled on a continuation thread, and
                // AlertNotFinishedWork hands the popup to the dispatcher.
                if (applicationViewState.ActiveDate.Date == DateTime.Now.Date)
                {
                    workOrderProcessor.GetOldWorkDays().ContinueWith(t =>
                    {
                        AlertNotFinishedWork(t.Result);
                    });
                }
                // A load request that arrived during this run gets one more LoadWork pass, so
                // orders changed in the meantime are picked up. The flag is cleared after that
                // pass.
                if (loadRequested)
                {
                    await LoadWork();
                    loadRequested = false;
                }
            }
            catch (Exception e)
            {
                await errorLogHandler.Log(e);
            }
            IsLoaded = true;
        }
        else
        {
            loadRequested = true;
        }
    }

    private void AlertNotFinishedWork(List<DateTime> result)
    {
        if (result.Any())
        {
            // The continuation that calls this does not run on the UI thread, so the popup is
            // dispatched. Each date goes on its own line in the same day-month-year format as
            // ActiveDate.
            Dispatcher.DispatchAsyncIfRequired(async () =>
            {
                await popupHandler.Notify(Strings.WorkNotFinishedTitle, string.Join(Environment.NewLine, result.Select(d => d.ToString("dd-MM-yyyy"))));
            });
        }
    }

    private async Task LoadWork()
    {
        // WorkOrders is bound to the UI, so clearing and refilling it runs on the dispatcher. The
        // list stays empty while the orders are fetched and built.
        await Dispatcher.DispatchAsyncIfRequired(async () =>
        {
            List<WorkOrderReadView> data = new();
            WorkOrders.Clear();
            var orders = await workOrderHandler.GetMyWork();
            foreach (var orderModel in orders.Response)
            {
                WorkOrderReadView viewModel = await BuildViewModel(orderModel);
                // BuildViewModel returns null for a null order, or for an order whose harvest
                // order cannot be found. Such orders are left out.
                if (viewModel is not null)
                {
                    data.Add(viewModel);
                }
            }
            SortAndDisplayWorkOrders(data);
            // This uses the displayed rows after filtering, so with ShowFinished off, a day that
            // has only closed orders also shows the new button.
            ShowNewButton.Value = WorkOrders.Any() == false;
        });
    }

    internal void ReloadFromAsync()
    {
        Dispatcher.DispatchIfRequired(() =>
        {
            // Goes through the same IsLoaded guard, so during a running load this only marks a
            // pending reload.
            LoadData();
        });
    }    

    internal void SortAndDisplayWorkOrders(List<WorkOrderReadView> data = null)
    {
        if (data == null)
        {
            // With no data, only the rows already displayed are re-sorted; closed orders filtered
            // out earlier are not brought back this way.
            data = WorkOrders.ToList();
        }
        WorkOrders.Clear();
        // Open orders come first, then started orders before those whose Started is zero, then
        // ascending start time. Example: a closed order started at 07:00, an open unstarted one
        // and an open one started at 08:00 end up as open 08:00, open unstarted, closed.
        var orderedData = data.OrderBy(d => !d.Order.Open)
            .ThenBy(d => d.Order.Started == TimeSpan.Zero)
            .ThenBy(d => d.Order.Started)
            .ToList();
        var setShow = orderedData.Where(w => ShowFinished || !w.Closed).ToList();
        WorkOrders.AddRange(setShow);
    }

    internal async Task<WorkOrderReadView> BuildViewModel(WorkOrder orderModel)
    {
        if (orderModel == null)
        {
            return null;
        }
        WorkOrderReadView viewModel = new WorkOrderReadView(resourceColors)
        {
            AmountLabel = "kg",
            Date = orderModel.Date,
            Id = orderModel.Id,
            RegistrationType = orderModel.RegistrationType,
            Order = orderModel,
            Closed = !orderModel.Open,
            Visible = ShowFinished || orderModel.Open
        };
        // A missing kg total counts as 0, and the result is rounded to two decimals.
        viewModel.Amount = Math.Round(orderModel.Statistics.TotalKg.GetValueOrDefault(), 2);
        viewModel.PersonCount.Value = orderModel.Statistics.PersonCount.GetValueOrDefault(0);
        // Negative speeds are clamped to zero, and others are rounded to two decimals: -3.4 gives
        // 0, 12.3456 gives 12.35.
        viewModel.Speed.Value = Math.Max(0, Math.Round(orderModel.Statistics.KgPerHour, 2));
        viewModel.AssignedLeader = await GetLeaderById(orderModel);
        BoxType box = null;
        // The box comes first from the order's own BoxId, then from its harvest order's BoxId. If
        // both fail, the crop's DefaultBoxId is tried further down.
        if (string.IsNullOrEmpty(orderModel.BoxId) && !string.IsNullOrEmpty(orderModel.HarvestOrderId))
        {
            var harvestOrder = await harvestOrderHandler.Get(orderModel.HarvestOrderId);
            if (harvestOrder.Response == null)
            {
                // An order that points to a harvest order that cannot be found is dropped from the
                // list entirely.
                return null;
            }
            var boxRequest = await boxHandler.Get(harvestOrder.Response.BoxId);
            box = boxRequest.Response;
        }
        else if (!string.IsNullOrEmpty(orderModel.BoxId))
        {
            var boxRequest = await boxHandler.Get(orderModel.BoxId);
            box = boxRequest.Response;
        }
        var sector = await harvestSectorHandler.Get(orderModel.SectorId);
        viewModel.Sector = sector.Response?.Name;
        var location = await harvestLocationHandler.Get(sector.Response?.LocationId);
        viewModel.Location = location.Response?.Name;
        string cropId = string.Empty;
        string cropVarietyId = string.Empty;
        if (!string.IsNullOrEmpty(orderModel.CropCycleId))
        {
            var cyclusResult = await cropCycleHandler.Get(orderModel.CropCycleId);
            if (cyclusResult.Response != null)
            {
                cropId = cyclusResult.Response.CropId;
                cropVarietyId = cyclusResult.Response.CropVarietyId;
            }
        }
        // No crop from the cycle, because there is no cycle id, no cycle found or an empty CropId.
        // Then the crop and the variety are both taken from the sector, which replaces any variety
        // the cycle gave.
        if (string.IsNullOrEmpty(cropId))
        {
            cropId = sector.Response?.CropId;
            cropVarietyId = sector.Response?.CropVarietyId;
        }
        var fruitResult = await cropHandler.Get(cropId);
        if (fruitResult.Response != null)
        {
            viewModel.Fruit = fruitResult.Response.Name;
            // FruitVariety stays unset when no variety of the crop matches the chosen variety id.
            var variety = fruitResult.Response.CropVarieties.FirstOrDefault(c => c.Id == cropVarietyId);
            if (variety is not null)
            {
                viewModel.FruitVariety = variety.Name;
            }
            if (box == null)
            {
                var boxRequest = await boxHandler.Get(fruitResult.Response.DefaultBoxId);
                box = boxRequest.Response;
            }
        }
        viewModel.Started.Value = orderModel.Started;
        viewModel.Stopped.Value = orderModel.Stopped;
        viewModel.SetBackgroundColor();
        if (box != null)
        {
            // BoxId and Box stay unset when none of the three sources gives a box.
            viewModel.BoxId = box.Id;
            viewModel.Box = box.DisplayName;
        }
        return viewModel;
    }

    private async Task<string> GetLeaderById(WorkOrder orderModel)
    {
        // The leader is resolved from the direct person id first. If that fails, it is resolved
        // through the leader's account, which leads to a person. Null is returned when neither
        // finds a person.
        if (!string.IsNullOrEmpty(orderModel.AssignedLeaderPersonId))
        {
            var leaderResult = await personDataHandler.Get(orderModel.AssignedLeaderPersonId);
            if (leaderResult.Response != null)
            {
                return leaderResult.Response?.Name;
            }
        }
        if (!string.IsNullOrEmpty(orderModel.AssignedLeaderId))
        {
            var leaderResult = await accountDataService.Get(orderModel.AssignedLeaderId);
            var leaderPerson = await personDataHandler.Get(leaderResult.Response?.PersonId);
            if (leaderPerson.Response != null)
            {
                return leaderPerson.Response?.Name;
            }
        }
        return null;
    }

    internal async Task<Person> GetPerson(string personId)
    {
        return (await personDataHandler.Get(personId)).Response;
    }

    internal async Task<bool> CheckForChangesInActiveWork(IEnumerable<string> workOrderIds)
    {
        // Works on a snapshot of the displayed rows. The loop returns on the first match, so at
        // most one message is shown, and only if a changed id is currently displayed.
        var work = WorkOrders.ToArray().Where(o => workOrderIds.Contains(o.Id)).ToList();
        foreach (var order in work)
        {
            notificationCenter.Message("Work changes, Make sure to check the boxes and amount", MessageDuration.Long);
            return await Task.FromResult(true);
        }
        return await Task.FromResult(false);
    }

    internal async Task<WorkOrder> GetWorkOrder(string id)
    {
        var result = await workOrderHandler.Get(id);
        // An unsuccessful lookup gives null instead of an error, so callers must handle null.
        if (result.Success)
        {
            return result.Response;
        }
        return null;
    }

    internal async Task<HarvestOrder> GetWorkOrderHarvestOrder(string harvestOrderId)
    {
        var harvestOrder = await harvestOrderHandler.Get(harvestOrderId);
        if (harvestOrder.Success)
        {
            return harvestOrder.Response;
        }
        return null;
    }

    /// <summary>
    /// Its task fails when the save fails, so an awaiting caller sees the error.
    /// </summary>
    internal async Task SetVacation(string personId, DateTime date, int days)
    {
        // The vacation starts on the given date and lasts the given number of days for that
        // person.
        PersonVacation vacationModel = new() { PersonId = personId, Days = days, StartDate = date };
        await personDataHandler.Save(vacationModel);
    }

    /// <summary>
    /// Being async void, this returns to its caller at the first await and cannot be awaited.
    /// Statistics are rebuilt one order at a time, in the order the ids are listed.
    /// </summary>
    internal async void UpdateWorkOrderStatistics(IEnumerable<string> result)
    {
        foreach (var orderId in result)
        {
            var orderRequest = await workOrderHandler.Get(orderId);
            if (orderRequest != null)
            {
                await workOrderStatisticsHandler.BuildStatistics(orderRequest.Response, false);
            }
        }
    }

    internal async Task SetSortingPreferences()
    {
        // The value is read before the popup opens, so a change can be detected afterwards. The
        // preference is saved and the rows re-sorted only when the user picked a different value.
        string sortBySetting = devicePreferenceHandler.Get(SortByConfigName, "Number");
        var popup = popupHandler.CreatePopup<SortingPreferencesPopup>();
        popup.SortBy = devicePreferenceHandler.Get(SortByConfigName, "Number");
        await popup.ShowAsync();
        if (sortBySetting != popup.SortBy)
        {
            devicePreferenceHandler.Set(SortByConfigName, popup.SortBy);
            Dispatcher.DispatchIfRequired(() =>
            {
                SortAndDisplayWorkOrders(null);
            });
        }
    }

    /// <summary>
    /// The page is reloaded whenever it becomes active again.
    /// </summary>
    internal async Task Resumed()
    {
        await Load();
    }

    internal void Open(WorkOrderReadView gridModel)
    {
        ActivePopup = popupHandler.CreatePopup<MyWorkPageDetails>();
        ActivePopup.CurrentWorkOrder = gridModel;
        // The popup gets a copy of the rows displayed at this moment, including any filtering.
        ActivePopup.AllWorkOrders = WorkOrders.ToList();
        // The reload runs after the popup closes, however it was closed, so edits made in it show
        // up in the list.
        ActivePopup.ShowAsync().ContinueWith(t =>
        {
            Load();
        });
    }

    internal async Task<bool> NewWorkOrder()
    {
        var popup = popupHandler.CreatePopup<EmergencyNewWorkOrderPopup>();
        // The last displayed order with Active set, if any, prefills the new work order.
        var lastWork = WorkOrders.LastOrDefault(w => w.Active);
        if (lastWork != null)
        {
            popup.SetInitialValues(lastWork.Order);
        }
        var saved = await popup.ShowAsync<bool>();
        if (saved)
        {
            // A new order is uploaded only when the popup reports it was saved. The same flag goes
            // back to the caller.
            synchronizationEngine.UploadDataOnly();
        }
        return saved;
    }
}
