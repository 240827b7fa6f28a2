/*
 * Backs a popup that edits a pallet of sprout plants tied to a plant order. Initialize loads
 * orders and tray types; for an existing pallet it loads the pallet's stock actions and selects
 * its order, and selecting an order refills AvailableStock through the Changed handler. Each
 * applied edit turns Amount and SelectedStock into a new StockAction that references the pallet
 * and is appended to PalletStock. PalletItems is then rebuilt as display lines. Save applies any
 * pending edit, then stores the pallet and then its stock actions; the tray calculator only fills
 * Amount.
 */
using System.Collections.Generic;
using FarmManagement.Business.Data.Plants;
using FarmManagement.Business.Model;
using FarmManagement.Core.DotNetExtensions;
using FarmManagement.Models;
using FarmManagement.Models.Core;
using FarmManagement.Models.Plants;
using FarmManagement.AppViewModels;
using FarmManagement.PlantsApp.ViewModels.Builders;
using FarmManagement.PlantsApp.ViewModels;
using FarmManagement.Business.Data;
using FarmManagement.Core;

namespace FarmManagement.Plants.Views.Pages.Popups;

public class EditPalletPopupViewModel : BasicViewModel
{
    private readonly PlantOrderHandler plantOrderHandler;
    private readonly ApplicationViewState applicationViewState;
    private readonly BoxHandler boxHandler;
    private readonly FarmManagement.Business.Data.Plants.PlantOrderPalletHandler plantOrderPalletHandler;
    private readonly StockActionHandler stockActionHandler;
    private readonly PlantSourceHandler plantSourceHandler;
    private readonly CropHandler cropHandler;
    private readonly ViewModelBuilder viewModelBuilder;

	public RangeObservableCollection<BoxType> Trays { get; set; } = new RangeObservableCollection<BoxType>();
	public Observable<BoxType> SelectedCalculationTray { get; set; } = new Observable<BoxType>();
	public Observable<bool> HasTrays { get; set; } = new Observable<bool>();
	public Observable<bool> TrayCalculatorOpen { get; set; } = new Observable<bool>();
	public Observable<string> TrayAmount { get; set; } = new Observable<string>();

    public Observable<string> Amount { get; set; } = new Observable<string>();

    public RangeObservableCollection<PlantOrderViewModel> PlantOrders { get; set; } = new RangeObservableCollection<PlantOrderViewModel>();
    public RangeObservableCollection<PlantStockViewModel> AvailableStock { get; set; } = new RangeObservableCollection<PlantStockViewModel>();
    public Observable<PlantStockViewModel> SelectedStock { get; set; } = new Observable<PlantStockViewModel>();
    public Observable<PlantOrderViewModel> SelectedOrder { get; set; } = new Observable<PlantOrderViewModel>();
    public Observable<string> OrderId { get; set; } = new Observable<string>();

    public Observable<bool> AddingPlants { get; set; } = new Observable<bool>();
    /// <summary>
    /// Defaults to a fresh pallet stamped with the current time; Initialize replaces it with the
    /// passed pallet when one is given.
    /// </summary>
    internal OrderPallet Result { get; set; } = new OrderPallet() { Created = DateTime.Now };

    /// <summary>
    /// Holds both the stock actions loaded for an existing pallet and those added during editing,
    /// and Save persists them together.
    /// </summary>
    internal RangeObservableCollection<StockAction> PalletStock { get; set; } = new RangeObservableCollection<StockAction>();
    public RangeObservableCollection<string> PalletItems { get; set; } = new();

    public EditPalletPopupViewModel(PlantOrderHandler plantOrderHandler, ApplicationViewState applicationViewState, BoxHandler boxHandler,
        FarmManagement.Business.Data.Plants.PlantOrderPalletHandler plantOrderPalletHandler, StockActionHandler stockActionHandler,
        PlantSourceHandler plantSourceHandler, CropHandler cropHandler, ViewModelBuilder viewModelBuilder)
    {
        IsLoaded = true;
        this.plantOrderHandler = plantOrderHandler;
        this.applicationViewState = applicationViewState;
        this.boxHandler = boxHandler;
        this.plantOrderPalletHandler = plantOrderPalletHandler;
        this.stockActionHandler = stockActionHandler;
        this.plantSourceHandler = plantSourceHandler;
        this.cropHandler = cropHandler;
        this.viewModelBuilder = viewModelBuilder;

        // Selecting an order, including the selection made inside Initialize, rebuilds
        // AvailableStock without the caller awaiting it.
        SelectedOrder.Changed += SelectedOrder_Changed;
    }

    private async void SelectedOrder_Changed(object sender, EventArgs e)
    {
        await BuildStock();
    }

    /// <summary>
    /// For each distinct crop variety in the selected order, every plant source of that variety is
    /// queried for its sprout stock actions, and each action becomes one view model. With no order
    /// selected, the list is just cleared.
    /// </summary>
    private async Task BuildStock()
    {
        AvailableStock.Clear();
        if (SelectedOrder.Value != null)
        {
            BusinessLayerResponse<IEnumerable<PlantSource>> src = await plantSourceHandler.Get();
            IEnumerable<string> sourceCropsIds = src.Response.Select(s => s.CropVarietyId).Distinct();
            IEnumerable<string> orderCropsIds = SelectedOrder.Value.Crops.Select(c => c.Crop.CropVarietyId).Distinct();
            foreach (string varietyId in orderCropsIds)
            {
                // Two order crops of the same variety yield one variety id, so its sources are
                // queried only once.
                IEnumerable<string> sourceIdsByCrop = src.Response.Where(s => s.CropVarietyId == varietyId).Select(s => s.Id).Distinct();
                foreach (string sourceId in sourceIdsByCrop)
                {
                    foreach (StockAction action in (await stockActionHandler.GetBySourceId(sourceId, FarmManagement.Models.Plants.StockType.Sprout)).Response)
                    {
                        PlantStockViewModel stockViewModel = await viewModelBuilder.BuildViewModel<PlantStockViewModel, StockAction>(action);
                        AvailableStock.Add(stockViewModel);
                    }
                }
            }
        }
    }

    internal async Task Initialize(OrderPallet pallet)
    {
        BusinessLayerResponse<IEnumerable<PlantOrder>> orders = await plantOrderHandler.Get();
        if (orders.Response != null)
        {
            foreach (PlantOrder order in orders.Response)
            {
                PlantOrderViewModel orderModel = await viewModelBuilder.BuildViewModel<PlantOrderViewModel, PlantOrder>(order);
                PlantOrders.Add(orderModel);
            }
        }
        // Trays are fetched only while the list is empty, so calling Initialize again does not
        // duplicate them.
        if (!Trays.Any())
        {
            BusinessLayerResponse<IEnumerable<BoxType>> types = await boxHandler.Get();
            if (types.Response != null)
            {
                Trays.AddRange(types.Response.Where(b => b.UsedFor == BoxUsageType.Plants));
                // A fixed "Plant tray" entry is appended after the stored plant box types.
                Trays.Add(new BoxType() { Amount = 103, Name = "Plant tray" });
                // This is true whenever the box query returns a list, because the fixed entry is
                // always added.
                HasTrays.Value = Trays.Any();
            }
        }

        if (pallet != null)
        {
            // The pallet's stock actions are found by using the pallet id as their reference.
            BusinessLayerResponse< IEnumerable<StockAction>> stockActions = await stockActionHandler.GetByReference(pallet.Id);
            PalletStock.Clear();
            PalletStock.AddRange(stockActions.Response);
            Result = pallet;
            // If the pallet's OrderId matches no loaded order, the selection is left unchanged and
            // stock is not rebuilt here.
            PlantOrderViewModel selectedOrder = PlantOrders.FirstOrDefault(o => o.Id == Result.OrderId);
            if (selectedOrder != null)
            {
                SelectedOrder.Value = selectedOrder;
            }
        }
        else
        {
            // For a new pallet this only clears AvailableStock unless an order was already
            // selected.
            await BuildStock();
        }

        await BuildPallet();
    }

    /// <summary>
    /// Each pallet stock action becomes one line of the form amount, crop name and variety name.
    /// For example, an action with Amount 20 becomes "20 - CropName(VarietyName)". The source and
    /// the crop are fetched for every action.
    /// </summary>
    private async Task BuildPallet()
    {
        PalletItems.Clear();
        if (Result != null)
        {
            foreach (StockAction action in PalletStock)
            {
                BusinessLayerResponse<PlantSource> src = await plantSourceHandler.Get(action.PlantSourceId);
                BusinessLayerResponse<CropType> crop = await cropHandler.Get(src.Response.CropId);
                CropVariety variety = crop.Response.CropVarieties.FirstOrDefault(c => c.Id == src.Response.CropVarietyId);
                PalletItems.Add($"{action.Amount} - {crop.Response.Name}({variety.Name})");
            }
        }
    }

    internal async Task Save()
    {
        if (SelectedOrder.Value != null)
            Result.OrderId = SelectedOrder.Value.Id;
        // A loaded pallet may carry an unset creation time, which is filled with the current time
        // here.
        if (Result.Created == DateTime.MinValue)
        {
            Result.Created = DateTime.Now;
        }

        // A typed amount that was never applied is added first, so it is included when PalletStock
        // is saved below. The pallet is stored before its stock actions.
        await DoApplyEditToPallet();
        await plantOrderPalletHandler.Save(Result);
        await stockActionHandler.Save(PalletStock);
    }

    /// <summary>
    /// Multiplies the selected tray's capacity by the typed tray count. For example, a tray with
    /// Amount 50 and count "3" gives Amount "150". A non-numeric count leaves Amount unchanged, and
    /// the calculator closes in every case.
    /// </summary>
    internal void CalculateAmountFromTray()
    {
        if (SelectedCalculationTray.Value != null)
        {
            if (int.TryParse(TrayAmount.Value, out int traycount))
            {
                Amount.Value = (SelectedCalculationTray.Value.Amount * traycount).ToString();
            }
        }
        TrayCalculatorOpen.Value = false;
    }

    internal async Task ApplyEditToPallet()
    {
        await DoApplyEditToPallet();
    }

    private async Task DoApplyEditToPallet()
    {
        // Nothing is added unless there is amount text and a selected stock entry.
        if (!string.IsNullOrEmpty(Amount.Value) && SelectedStock.Value != null)
        {
            // The pallet needs an Id before it is used as ReferenceId, so the actions of a new
            // pallet link to it.
            Result.EnsureId();
            BusinessLayerResponse<PlantSource> response = await plantSourceHandler.Get(SelectedStock.Value.PlantSourceId);
            // Text that does not parse leaves amount at 0, and the action is still added.
            int.TryParse(Amount.Value, out int amount);
            StockAction action = new StockAction
            {
                Amount = amount,
                Action = StockActionType.ChangeToAnotherStockType,
                ReferenceId = Result.Id,
                ReferenceType = FarmManagement.Models.Plants.StockActionReferenceType.Pallet,
                PlantSourceId = SelectedStock.Value.PlantSourceId,
                Date = DateTime.Now,
                ByPersonId = applicationViewState.CurrentUser.PersonId,
                StockType = FarmManagement.Models.Plants.StockType.Sprout
            };

            PalletStock.Add(action);
            // Closes adding mode and refreshes the display lines. Clearing Amount afterwards stops
            // a later Save from adding the same action a second time.
            AddingPlants.Value = false;
            await BuildPallet();
            Amount.Value = null;
        }
    }
}
