/*
 * Copies pallets, relation, shipped date and CMR both ways with the sync fields. BuildViewModel
 * turns null Pallets into an empty collection and keeps the source in Model; BuildModel does not
 * read Model.
 */
using FarmManagement.Core.ViewBuilder;
using FarmManagement.Models.Plants;

namespace FarmManagement.PlantsApp.ViewModels.Builders;

public class PlantShippingActionViewModelBuilder : PlantBaseViewModelBuilder, IViewModelBuilder<PlantShippingActionViewModel, PlantShippingAction>
{
    public async Task<PlantShippingAction> BuildModel(PlantShippingActionViewModel model)
        => SetSyncProperties(new PlantShippingAction
        {
            Pallets = model.Pallets,
            RelationId = model.RelationId,
            ShippedDate = model.ShippedDate,
            Cmr = model.Cmr
        }, model);

    public async Task<PlantShippingActionViewModel> BuildViewModel(PlantShippingAction model)
        => SetSyncProperties(new PlantShippingActionViewModel
        {
            Pallets = model.Pallets ?? [],
            RelationId = model.RelationId,
            ShippedDate = model.ShippedDate,
            Cmr = model.Cmr,
            Model = model
        }, model);
}
