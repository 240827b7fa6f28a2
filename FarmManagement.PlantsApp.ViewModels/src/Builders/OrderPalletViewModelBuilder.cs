/*
 * Copies Created, OrderId and ShipmentId both ways plus the sync fields. The async methods never
 * await, so they return completed tasks. IsSelected is not set from the model.
 */
using FarmManagement.Core.ViewBuilder;
using FarmManagement.Models.Plants;

namespace FarmManagement.PlantsApp.ViewModels.Builders;

public class OrderPalletViewModelBuilder : PlantBaseViewModelBuilder, IViewModelBuilder<OrderPalletViewModel, OrderPallet>
{
    public async Task<OrderPallet> BuildModel(OrderPalletViewModel model)
        => SetSyncProperties(new OrderPallet
        {
            Created = model.Created,
            OrderId = model.OrderId,
            ShipmentId = model.ShipmentId
        }, model);

    public async Task<OrderPalletViewModel> BuildViewModel(OrderPallet model)
        => SetSyncProperties(new OrderPalletViewModel
        {
            Created = model.Created,
            OrderId = model.OrderId,
            ShipmentId = model.ShipmentId
        }, model);
}
