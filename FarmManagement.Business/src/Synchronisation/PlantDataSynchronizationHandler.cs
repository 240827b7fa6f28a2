/*
 * Synchronizes plant data for one time window. Plant orders are pushed and pulled only for
 * warehouse managers and admins, while pallets, shippings and stock actions are pushed and then
 * pulled for every user. The push-only upload covers those last three kinds.
 */
using FarmManagement.Business.Data.Plants;
using FarmManagement.Core;
using FarmManagement.Core.Language;
using FarmManagement.Models;
using FarmManagement.Models.Core;
using FarmManagement.Service.Interfaces.Authentication;
using System.Threading.Tasks;

namespace FarmManagement.Business.Synchronisation;

public class PlantDataSynchronizationHandler : DataSynchronizationHandlerBase
{
    private readonly PlantOrderHandler plantOrderHandler;
    private readonly PlantOrderPalletHandler plantingPalletHandler;
    private readonly PlantShippingHandler plantShippingHandler;
    private readonly StockActionHandler stockActionHandler;
    private readonly ApplicationViewState viewState;

    public PlantDataSynchronizationHandler(ISessionDataService sessionDataService, PlantOrderHandler plantOrderHandler, IServerTimeService serverTimeHandler, PlantOrderPalletHandler plantingPalletHandler, PlantShippingHandler plantShippingHandler, StockActionHandler stockActionHandler, INetworkState networkState, ApplicationViewState viewState)
        : base(viewState,networkState)
    {
        this.plantOrderHandler = plantOrderHandler;
        this.plantingPalletHandler = plantingPalletHandler;
        this.plantShippingHandler = plantShippingHandler;
        this.stockActionHandler = stockActionHandler;
        this.viewState = viewState;
    }

    /// <summary>
    /// Called by the base class for each batch window.
    /// </summary>
    public override async Task<bool> SynchronizeData(CancellationToken cancellationToken, Action<string> actionCallback, DateTime start, DateTime end)
    {
        bool hasData = false;
        // Other roles skip plant orders entirely, neither sending local changes nor receiving new
        // ones.
        if(viewState.CurrentUser.IsWarehouseManager || viewState.CurrentUser.IsAdmin)
        {
            await plantOrderHandler.PushChangesToCloud(cancellationToken, actionCallback);
            var (newOrders, _) = await plantOrderHandler.GetChangesFromCloud(cancellationToken, start, end, actionCallback);
            hasData |= newOrders;
        }
        // Every push finishes before the first pull. The pulls then run in the same pallet,
        // shipping, stock action order.
        await plantingPalletHandler.PushChangesToCloud(cancellationToken, actionCallback);
        await plantShippingHandler.PushChangesToCloud(cancellationToken, actionCallback);
        await stockActionHandler.PushChangesToCloud(cancellationToken, actionCallback);

        // Each pull returns whether new data arrived plus a collection that is discarded here; any
        // true sets hasData.
        var (newPallets, _) = await plantingPalletHandler.GetChangesFromCloud(cancellationToken, start, end, actionCallback);
        hasData |= newPallets;
        var (newShippings, _) = await plantShippingHandler.GetChangesFromCloud(cancellationToken, start, end, actionCallback);
        hasData |= newShippings;
        var (newStockActions, _) = await stockActionHandler.GetChangesFromCloud(cancellationToken, start, end, actionCallback);
        hasData |= newStockActions;


        return hasData;
    }

    /// <summary>
    /// Plant orders are left out here, whatever the user's role, unlike in SynchronizeData.
    /// </summary>
    internal async Task UploadDataOnly()
    {
        // Never cancelled, so these pushes cannot be stopped from this method; no progress
        // callback is passed.
        var tokenSource = new CancellationTokenSource();
        // Every push runs; the first failed one is thrown once they have ended.
        var pushes = new[]
        {
            await plantingPalletHandler.PushChangesToCloud(tokenSource.Token, null),
            await plantShippingHandler.PushChangesToCloud(tokenSource.Token, null),
            await stockActionHandler.PushChangesToCloud(tokenSource.Token, null),
        };
        // Failure is read from each response's Success, which is false exactly when its Error is
        // set.
        var failed = pushes.FirstOrDefault(p => !p.Success);
        if (failed != null) throw failed.Error;
    }
}
