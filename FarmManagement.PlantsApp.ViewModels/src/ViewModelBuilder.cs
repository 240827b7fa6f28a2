/*
 * Assembles the plants app's view-model factory: the constructor receives six builders as
 * parameters and passes each, plus a RelationViewModelBuilder it creates itself, to the inherited
 * AddBuilder.
 */
using FarmManagement.AppViewModels.Builders;
using FarmManagement.Core.ViewBuilder;

namespace FarmManagement.PlantsApp.ViewModels.Builders;

public class ViewModelBuilder : ViewModelFactory
{
    public ViewModelBuilder
        (
            StockActionViewModelBuilder stockActionViewModelBuilder,
            PlantSourceViewModelBuilder plantSourceViewModelBuilder,
            PlantStockViewModelBuilder plantStockViewModelBuilder,
            OrderPalletViewModelBuilder orderPalletViewModelBuilder,
            PlantOrderViewModelBuilder plantOrderViewModelBuilder,
            PlantShippingActionViewModelBuilder plantShippingActionViewModelBuilder
        )
    {
        AddBuilder(stockActionViewModelBuilder);
        AddBuilder(plantSourceViewModelBuilder);
        AddBuilder(plantOrderViewModelBuilder);
        AddBuilder(plantStockViewModelBuilder);
        AddBuilder(orderPalletViewModelBuilder);
        AddBuilder(plantShippingActionViewModelBuilder);
        // This builder is not injected but built here with no arguments, so the caller supplies
        // nothing for it.
        AddBuilder(new RelationViewModelBuilder());
    }
}
