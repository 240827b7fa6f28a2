/*
 * Backs a popup that lists stock actions for one plant source and stock type, and shows their
 * running total from StockAction.CalculateStock. Initialize must run first, since it stores the
 * source id and stock type that SaveNew stamps onto each new action. SaveNew turns the entered
 * amount and type into an action for the current user, saves it through the handler, adds it to
 * the list and recomputes the total. Delete flags an action as deleted, saves that flag through
 * the same handler, and recomputes the total from the remaining actions.
 */
using System;
using System.Collections.Generic;
using FarmManagement.AppViewModels;
using FarmManagement.Models;
using FarmManagement.Models.Core;
using FarmManagement.Business.Data.Plants;
using FarmManagement.Models.Plants;
using FarmManagement.Core.DotNetExtensions;
using System.Threading.Tasks;

namespace FarmManagement.Plants.Views.Pages.Popups;

public class StockPopupViewModel : BasicViewModel
{
    private readonly ApplicationViewState applicationViewState;
    private readonly StockActionHandler stockActionHandler;

    public StockPopupViewModel(ApplicationViewState applicationViewState, StockActionHandler stockActionHandler)
    {
        IsLoaded = true;
        this.applicationViewState = applicationViewState;
        this.stockActionHandler = stockActionHandler;

    }

    #region Properties
    public Observable<string> NewAmount { get; set; } = new Observable<string>();
    public Observable<int> NewType { get; set; } = new Observable<int>();

    public Observable<int> StockAmount { get; set; } = new Observable<int>();
    public Observable<DateTime> SelectedDate { get; set; } = new Observable<DateTime>();
    public RangeObservableCollection<StockAction> StockActions { get; set; } = new RangeObservableCollection<StockAction>();

    private string plantSourceId;
    private StockType stockType;
    #endregion
    /// <summary>
    /// Clears the list before adding, so reopening the popup for another source keeps none of the
    /// earlier actions; callers cannot await this method.
    /// </summary>
    internal async void Initialize(IEnumerable<StockAction> stockActions, StockType type,string plantSourceId)
    {
        this.plantSourceId = plantSourceId;
        stockType = type;
        StockActions.Clear();
        StockActions.AddRange(stockActions);
        await LoadStockAmount();
        SelectedDate.Value = DateTime.Now;
    }

    private async Task LoadStockAmount()
    {
        StockAmount.Value = StockAction.CalculateStock(StockActions);
    }

    internal async Task SaveNew()
    {
        // Empty, null or non-numeric text leaves amount at 0, so the check below returns without
        // saving; negative amounts are dropped the same way.
        int.TryParse(NewAmount.Value, out int amount);

        if (amount <= 0)
            return;

        // NewType's integer is cast straight to StockActionType, so the values the view puts in it
        // must match that enum.
        var stockAction = new StockAction()
        {
            Action = (StockActionType)NewType.Value,
            Amount = amount,
            StockType = stockType,
            Date = SelectedDate.Value,
            ByPersonId = applicationViewState.CurrentUser.PersonId,
            PlantSourceId = plantSourceId
        };

        await stockActionHandler.Save(stockAction);

        // The action is added locally only after Save completes, so an exception from Save leaves
        // the list and total unchanged.
        StockActions.Add(stockAction);
        StockAmount.Value = StockAction.CalculateStock(StockActions);

        // Only the amount and type inputs are reset; the selected date carries over to the next
        // entry.
        NewAmount.Value = string.Empty;
        NewType.Value = 0;
    }

    internal async Task Delete(StockAction bindingContext)
    {
        StockActions.Remove(bindingContext);
        // The action is not removed from storage; it is saved again with IsDeleted set, after
        // being dropped from the displayed list.
        bindingContext.IsDeleted = true;

        await stockActionHandler.Save(bindingContext);
        await LoadStockAmount();
    }
}
