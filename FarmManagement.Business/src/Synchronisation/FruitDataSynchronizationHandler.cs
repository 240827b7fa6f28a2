/*
 * Synchronizes harvest and work order data. Each batch pushes local work order, person and
 * registration changes, pulls harvest and work order changes for the window, then pulls people and
 * registrations for each relevant work order. Field team leaders only follow orders assigned to
 * them, and they start removal of data older than two weeks. Pages are told about orders changed
 * by other users. Separate entry points cover a full raw pull, preparing new work before syncing,
 * and a push-only upload.
 */
using FarmManagement.Business.Data;
using FarmManagement.Business.Model;
using FarmManagement.Core;
using FarmManagement.Core.Exceptions;
using FarmManagement.Core.Language;
using FarmManagement.Models;
using FarmManagement.Models.Core;
using FarmManagement.Service.Interfaces.Authentication;
using System.Threading.Tasks;

namespace FarmManagement.Business.Synchronisation;

public class FruitDataSynchronizationHandler : DataSynchronizationHandlerBase
{
    private readonly HarvestOrderHandler harvestOrderHandler;
    private readonly WorkOrderHandler workOrderHandler;
    private readonly WorkProcessor workOrderProcessor;
    private readonly WorkOrderPersonHandler workOrderPersonHandler;
    private readonly WorkOrderRegistrationHandler workOrderRegistrationHandler;
    private readonly ApplicationViewState viewState;
    private readonly IPageChangeNotificationHandler changesNotificationHandler;

    public FruitDataSynchronizationHandler(HarvestOrderHandler harvestOrderHandler, ISessionDataService sessionDataService,
        IServerTimeService serverTimeHandler, WorkOrderHandler workOrderHandler, WorkProcessor workOrderProcessor,
        WorkOrderPersonHandler workOrderPersonHandler, WorkOrderRegistrationHandler workOrderRegistrationHandler,
        Data.BusinessSettingsHandler businessSettingsHandler, ApplicationViewState viewState, INetworkState networkState,IPageChangeNotificationHandler changesNotificationHandler)
        : base(viewState,networkState)
    {
        this.harvestOrderHandler = harvestOrderHandler;
        this.workOrderHandler = workOrderHandler;
        this.workOrderProcessor = workOrderProcessor;
        this.workOrderPersonHandler = workOrderPersonHandler;
        this.workOrderRegistrationHandler = workOrderRegistrationHandler;
        this.viewState = viewState;
        this.changesNotificationHandler = changesNotificationHandler;
    }
    /// <summary>
    /// Full pull without a time window; the catch rethrows unchanged, so any failure reaches the
    /// caller.
    /// </summary>
    internal async Task<bool> SynchronizeFullData(CancellationToken cancellationToken, Action<string> actionCallback)
    {
        try
        {
            await harvestOrderHandler.SynchronizeRaw(cancellationToken, actionCallback);
            //Must be after Harvest
            return await workOrderProcessor.SynchronizeRaw(cancellationToken, actionCallback);
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// hasData ends true if any pull reported new data. Push results are not inspected, so a push
    /// that reports failure through its result does not stop the pulls.
    /// </summary>
    public override async Task<bool> SynchronizeData(CancellationToken cancellationToken, Action<string> actionCallback, DateTime start, DateTime end)
    {
        bool hasData = false;
        //Push first
        await workOrderHandler.PushChangesToCloud(cancellationToken, actionCallback);
        await workOrderPersonHandler.PushChangesToCloud(cancellationToken, actionCallback);
        await workOrderRegistrationHandler.PushChangesToCloud(cancellationToken, actionCallback);
        

        hasData |= await harvestOrderHandler.Synchronize(cancellationToken, actionCallback, start, end);
        var (newOrders, relevantOrders) = await workOrderHandler.GetChangesFromCloud(cancellationToken, start, end, actionCallback);
        hasData |= newOrders;
        if (viewState.IsFieldTeamLeaderOnly())
        {
            // Narrows the list to orders assigned to the current user; this filtered list drives
            // both the per-order pulls and the notification.
            relevantOrders = [.. relevantOrders.Where(o => o.AssignedLeaderId == viewState.CurrentUser.Id)];
            // Started without awaiting, so removal of records older than 14 days runs alongside
            // the rest of the sync and its errors are not observed here.
            _ = CleanupOldData(DateTime.Now.AddDays(-14));
        }
        hasData |= await DoSynchronizeData(cancellationToken, relevantOrders, actionCallback, start, end);
        if(relevantOrders.Any())
        {
            // Only orders last changed by someone other than the current user are reported.
            changesNotificationHandler.WorkChanges(relevantOrders.Where(o => o.ChangedBy != viewState.CurrentUser.AuthId).Select(o => o.Id));
        }
        return hasData;
    }

    /// <summary>
    /// Rechecks the role, then deletes registrations, people, work orders and harvest orders,
    /// awaiting each in turn.
    /// </summary>
    private async Task CleanupOldData(DateTime before)
    {
        if (viewState.IsFieldTeamLeaderOnly())
        {
            await workOrderRegistrationHandler.DestroyBefore(before);
            await workOrderPersonHandler.DestroyBefore(before);
            await workOrderHandler.DestroyBefore(before);
            await harvestOrderHandler.DestroyBefore(before);
        }

    }

    /// <summary>
    /// Pushes again before pulling, then walks the orders one by one.
    /// </summary>
    private async Task<bool> DoSynchronizeData(CancellationToken cancellationToken, IReadOnlyCollection<WorkOrder> relevantOrders, Action<string> actionCallback, DateTime start, DateTime end)
    {
        bool hasData = false;
        await workOrderHandler.PushChangesToCloud(cancellationToken, actionCallback);
        await workOrderPersonHandler.PushChangesToCloud(cancellationToken, actionCallback);
        await workOrderRegistrationHandler.PushChangesToCloud(cancellationToken, actionCallback);

        foreach (var order in relevantOrders)
        {
            // Cancellation is checked between orders, so a cancel stops before the next order's
            // pulls.
            cancellationToken.ThrowIfCancellationRequested();
            actionCallback(Strings.Sync_NextWorkOrder);
            // Per-order pulls start at midnight of the order's date rather than at start, so an
            // older order gets all its changes up to end.
            var (newPersonOrders, _) = await workOrderPersonHandler.GetChangesFromCloud(cancellationToken, order.Date.Date, end, actionCallback,order.Id);
            hasData |= newPersonOrders;
            var (newRegistrations, _) = await workOrderRegistrationHandler.GetChangesFromCloud(cancellationToken,order.Date.Date, end, actionCallback, order.Id);
            hasData |= newRegistrations;
        }
        return hasData;
    }

    internal async Task PrepData()
    {
        await workOrderProcessor.PrepareNewWorkForSynchronization();
    }

    internal async Task UploadDataOnly()
    {
        // This token source is never cancelled, and no progress callback is passed to the pushes.
        var tokenSource = new CancellationTokenSource();
        // Every push runs; the first failed one is thrown once they have ended.
        var pushes = new[]
        {
            await workOrderHandler.PushChangesToCloud(tokenSource.Token, null),
            await workOrderPersonHandler.PushChangesToCloud(tokenSource.Token, null),
            await workOrderRegistrationHandler.PushChangesToCloud(tokenSource.Token, null),
        };
        // A response whose Error is set counts as failed.
        var failed = pushes.FirstOrDefault(p => !p.Success);
        if (failed != null) throw failed.Error;
    }
}
