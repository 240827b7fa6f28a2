/*
 * Maps plant orders to view models and back. The view model receives empty lists for null Crops or
 * Payments and extra wrapper lists for display. BuildModel reads Crops and Payments, not
 * OrderCrops or OrderPayments.
 */
using FarmManagement.Core.ViewBuilder;
using FarmManagement.Models.Plants;

namespace FarmManagement.PlantsApp.ViewModels.Builders;

public class PlantOrderViewModelBuilder : PlantBaseViewModelBuilder, IViewModelBuilder<PlantOrderViewModel, PlantOrder>
{
    public async Task<PlantOrder> BuildModel(PlantOrderViewModel model)
        => SetSyncProperties(new PlantOrder
        {
            CreatedDate = model.CreatedDate,
            DeliveryDate = model.DeliveryDate,
            RelationId = model.RelationId,
            Crops = model.Crops,
            Payments = model.Payments
        }, model);

    public async Task<PlantOrderViewModel> BuildViewModel(PlantOrder model)
    {
        // Null lists become empty collections, so the view model never holds null here.
        var crops = model.Crops ?? [];
        var payments = model.Payments ?? [];
        var viewModel = SetSyncProperties(new PlantOrderViewModel
        {
            CreatedDate = { Value = model.CreatedDate },
            DeliveryDate = { Value = model.DeliveryDate },
            RelationId = model.RelationId,
            Crops = crops,
            Payments = payments
        }, model);

        viewModel.OrderCrops.AddRange(crops.Select(c => new PlantOrderCropViewModel(c)));
        // Each payment becomes a PaymentViewModel with its amount as text from ToString and its
        // own sync fields.
        viewModel.OrderPayments.AddRange(payments.Select(p => SetSyncProperties(new PaymentViewModel
        {
            Amount = { Value = p.Amount.ToString() },
            Date = { Value = p.Date }
        }, p)));

        return viewModel;
    }
}
