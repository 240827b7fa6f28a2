/*
 * Maps StockAction to PlantStockViewModel and back through SetStockAction; the async methods
 * complete without awaiting.
 */
using FarmManagement.Core.ViewBuilder;
using FarmManagement.Models.Plants;

namespace FarmManagement.PlantsApp.ViewModels.Builders;

public class PlantStockViewModelBuilder : PlantBaseViewModelBuilder, IViewModelBuilder<PlantStockViewModel, StockAction>
{
    public async Task<StockAction> BuildModel(PlantStockViewModel model) => SetStockAction(new StockAction(), model);

    public async Task<PlantStockViewModel> BuildViewModel(StockAction model) => SetStockAction(new PlantStockViewModel(), model);
}
