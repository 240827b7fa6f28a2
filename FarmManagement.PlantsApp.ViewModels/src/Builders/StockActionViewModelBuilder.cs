/*
 * Maps StockAction to StockActionViewModel and back through SetStockAction; the async methods
 * complete without awaiting.
 */
using FarmManagement.Core.ViewBuilder;
using FarmManagement.Models.Plants;

namespace FarmManagement.PlantsApp.ViewModels.Builders;

public class StockActionViewModelBuilder : PlantBaseViewModelBuilder, IViewModelBuilder<StockActionViewModel, StockAction>
{
    public async Task<StockAction> BuildModel(StockActionViewModel model) => SetStockAction(new StockAction(), model);

    public async Task<StockActionViewModel> BuildViewModel(StockAction model) => SetStockAction(new StockActionViewModel(), model);
}
