/*
 * Shows the pallets, relations and shipping actions on a shipping page and lets the user create,
 * edit and delete shipments by picking pallets, a relation and a CMR value. Loading fetches all
 * three lists from their handlers and wraps each record in a view model. Editing or creating fills
 * the shared edit state: editItem, the pallet selections, SelectedRelation and Cmr. Save then
 * writes the shipment and the pallet links, then reloads. Edit or New must run before Save,
 * because Save writes into editItem.
 */
using FarmManagement.AppViewModels;
using FarmManagement.Business.Data.Plants;
using FarmManagement.Core.DotNetExtensions;
using FarmManagement.Models.Plants;
using FarmManagement.PlantsApp.ViewModels;
using FarmManagement.PlantsApp.ViewModels.Builders;

namespace FarmManagement.Plants.Views.Pages;

public class ShippingPageViewModel :BasicViewModel
{
    private readonly PlantOrderPalletHandler plantOrderPalletHandler;
    private readonly FarmManagement.Business.Data.RelationHandler relationHandler;
    private readonly PlantShippingHandler plantShippingHandler;
    private readonly FarmManagement.PlantsApp.ViewModels.Builders.ViewModelBuilder viewModelBuilder;

    public RangeObservableCollection<OrderPalletViewModel> Pallets { get; set; } = new();
    public RangeObservableCollection<Relation> Relations { get; set; } = new();
    public RangeObservableCollection<PlantShippingActionViewModel> Shipments { get; set; } = new();

    public Observable<string> Cmr { get; set; } = new();
    public Observable<Relation> SelectedRelation { get; set; } = new();
    public Observable<bool> AddingNew { get; set; } = new();
    /// <summary>
    /// Holds every pallet view model from the last load, shipped or not, so that Edit can bring
    /// back a shipment's own pallets.
    /// </summary>
    private OrderPalletViewModel[] allPallets = [];

    public ShippingPageViewModel(
        PlantOrderPalletHandler plantOrderPalletHandler,
        FarmManagement.Business.Data.RelationHandler relationHandler,
        PlantShippingHandler plantShippingHandler,
        ViewModelBuilder viewModelBuilder)
    {
        this.plantOrderPalletHandler = plantOrderPalletHandler;
        this.relationHandler = relationHandler;
        this.plantShippingHandler = plantShippingHandler;
        this.viewModelBuilder = viewModelBuilder;
    }

    public async Task Initialize()
    {
        await Load();
    }

    /// <summary>
    /// A load asked for during a running load only sets loadRequestedWhileBusy. Three such calls
    /// during one load still cause just one extra load afterwards.
    /// </summary>
    bool loadRequestedWhileBusy = false, IsBusy;

    private async Task Load()
    {
        if (!IsBusy)
        {
            IsBusy = true;

            try
            {
                IsLoaded = false;

                await DoLoad();

                IsLoaded = true;
            }
            catch (Exception ex)
            {
                // The error is only shown to the user. IsBusy is still reset below, so later loads
                // are not blocked.
                Shell.Current.CurrentPage.DisplayAlert(ex.Message, ex.StackTrace, "ok");
            }

            IsBusy = false;

            if (loadRequestedWhileBusy)
            {
                loadRequestedWhileBusy = false;
                await Load();
            }
        }
        else
        {
            loadRequestedWhileBusy = true;
        }
    }

    private async Task DoLoad()
    {
        var pallets = await plantOrderPalletHandler.Get(false);
        var relations = await relationHandler.Get(false);
        var shipments = await plantShippingHandler.Get(false);

        Pallets.Clear();

        // The view models for all pallets are built at the same time. Task.WhenAll returns them in
        // the order of the fetched records.
        var palletViewModels = await Task.WhenAll(pallets.Response.Select(async p => await viewModelBuilder.BuildViewModel<OrderPalletViewModel, OrderPallet>(p)).ToList());
        allPallets = palletViewModels;
        // Only pallets with no ShipmentId are offered on the page.
        Pallets.AddRange(palletViewModels.Where(p => p.ShipmentId == null));

        Relations.Clear();
        Relations.AddRange(relations.Response);

        Shipments.Clear();
        var shipmentViewModels = await Task.WhenAll(shipments.Response.Select(async p => await viewModelBuilder.BuildViewModel<PlantShippingActionViewModel, PlantShippingAction>(p)).ToList());
        Shipments.AddRange(shipmentViewModels);
    }

    /// <summary>
    /// Set by Edit or New. Save uses it without a null check.
    /// </summary>
    PlantShippingAction editItem;

    internal async Task Save()
    {
        var selectedPallets = Pallets.Where(p => p.IsSelected.Value).ToArray();

        editItem.Cmr = Cmr.Value;
        editItem.Pallets = selectedPallets.Select(p => p.Id).ToArray();
        editItem.RelationId = SelectedRelation.Value?.Id;

        // The shipment is saved before the pallets, and the pallets are then stamped with
        // editItem.Id as read after this call.
        await plantShippingHandler.Save(editItem, false);

        foreach (var pallet in selectedPallets)
        {
            pallet.ShipmentId = editItem.Id;
            await plantOrderPalletHandler.Save(pallet, false);
        }
        // A pallet taken off the edited shipment is unshipped again
        foreach (var pallet in Pallets.Where(p => !p.IsSelected.Value && p.ShipmentId == editItem.Id))
        {
            pallet.ShipmentId = null;
            await plantOrderPalletHandler.Save(pallet, false);
        }
        // Reloading hides the newly shipped pallets from Pallets again.
        await DoLoad();
        AddingNew.Value = false;
    }

    internal void Edit(PlantShippingActionViewModel ctx)
    {
        editItem = ctx.Model;
        // The shipment's own pallets are listed with the unshipped ones, so that saving keeps them
        Pallets.Clear();
        Pallets.AddRange(allPallets.Where(p => p.ShipmentId == null || p.ShipmentId == editItem.Id));

        foreach (var p in Pallets)
        {
            // A pallet is ticked only if its Id is in the shipment's pallet list.
            p.IsSelected.Value = ctx.Pallets.Any(i => i == p.Id);
        }
        SelectedRelation.Set(Relations.FirstOrDefault(r => r.Id == editItem.RelationId));
        Cmr.Set(editItem.Cmr);
        AddingNew.Value = true;
    }

    internal async void Delete(PlantShippingActionViewModel ctx)
    {
        var record = Shipments.FirstOrDefault(s => s.Id == ctx.Id);
        // The row leaves the list before the delete request runs. A failed delete is not put back,
        // and because this method is async void, callers cannot await it.
        Shipments.Remove(record);

        await plantShippingHandler.Delete(record);
    }

    internal void New()
    {
        editItem = new()
        {
            ShippedDate = DateTime.Now
        };

        // Only the pallets now listed are unticked, and the page is then switched into adding
        // mode.
        foreach (var item in Pallets)
        {
            item.IsSelected.Set(false);
        }
        SelectedRelation.Value = null;
        Cmr.Value = null;
        AddingNew.Value = true;
    }
}
