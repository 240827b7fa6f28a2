/*
 * Converts shipping actions between LocalPlantShippingAction, which keeps pallet entries as one
 * JSON string, and PlantShippingAction, which holds them as a string array. Unlike the order
 * builder, the pallet conversion runs before the base helper call, so that helper's writes land
 * after it.
 */
using FarmManagement.Core.ViewBuilder;
using FarmManagement.DbModels.Plants;
using FarmManagement.Models.Plants;
using System.Text.Json;

namespace FarmManagement.DbModels.Builder;

public class PlantShipmentDbViewModelBuilder : DbBaseViewModelBuilder,
    IViewModelBuilder<LocalPlantShippingAction, PlantShippingAction>
{
    public async Task<PlantShippingAction> BuildModel(LocalPlantShippingAction d)
    {
        var model = new PlantShippingAction()
        {
            Cmr = d.Cmr,
            RelationId = d.RelationId,
            ShippedDate = d.ShippedDate
        };
        try
        {
            // For example, PalletJson ["P1","P2"] gives a two-element array. Null or malformed
            // text throws, the exception is caught, and Pallets stays at its initial value.
            model.Pallets = JsonSerializer.Deserialize<string[]>(d.PalletJson);
        }
        catch (Exception)
        {
        }

        SetSyncProperties(model, d);

        return model;
    }

    public async Task<LocalPlantShippingAction> BuildViewModel(PlantShippingAction d)
    {
        var model = new LocalPlantShippingAction()
        {
            Cmr = d.Cmr,
            RelationId = d.RelationId,
            ShippedDate = d.ShippedDate
        };

        try
        {
            model.PalletJson = JsonSerializer.Serialize(d.Pallets);
        }
        catch (Exception)
        {
        }

        SetDbProperties(model, d);

        return model;
    }
}
