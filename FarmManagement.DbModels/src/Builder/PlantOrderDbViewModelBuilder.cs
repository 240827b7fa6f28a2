/*
 * Converts plant orders between LocalPlantOrder, which stores payments and crops as JSON text, and
 * PlantOrder, which holds them as Payment and PlantOrderCrop arrays. Scalar fields are copied
 * first, then the base helper runs. Each JSON column is then handled in its own try block, so a
 * failure in one leaves the other unaffected.
 */
using FarmManagement.Core.ViewBuilder;
using FarmManagement.DbModels.Plants;
using FarmManagement.Models.Plants;
using System.Text.Json;

namespace FarmManagement.DbModels.Builder;

public class PlantOrderDbViewModelBuilder : DbBaseViewModelBuilder,
    IViewModelBuilder<LocalPlantOrder, PlantOrder>
{
    public async Task<PlantOrder> BuildModel(LocalPlantOrder d)
    {
        var result = new PlantOrder
        {
            IsSynchronized = d.IsSynchronized,
            DeliveryDate = d.DeliveryDate,
            CreatedDate = d.CreatedDate,
            RelationId = d.RelationId
        };

        SetSyncProperties(result, d);

        try
        {
            // If PaymentsJson is null, or is not valid JSON for a Payment array, the exception is
            // caught and Payments keeps whatever PlantOrder initializes it to. The text null
            // yields a null array.
            result.Payments = JsonSerializer.Deserialize<Payment[]>(d.PaymentsJson);
        }
        catch (Exception)
        {
        }

        try
        {
            result.Crops = JsonSerializer.Deserialize<PlantOrderCrop[]>(d.CropsJson);
        }
        catch (Exception)
        {
        }

        return result;
    }

    public async Task<LocalPlantOrder> BuildViewModel(PlantOrder d)
    {
        var result = new LocalPlantOrder
        {
            IsSynchronized = d.IsSynchronized,
            DeliveryDate = d.DeliveryDate,
            CreatedDate = d.CreatedDate,
            RelationId = d.RelationId
        };

        SetDbProperties(result, d);

        try
        {
            // A null Payments array serializes as the text null, which BuildModel reads back as
            // null, so null round-trips.
            result.PaymentsJson = JsonSerializer.Serialize(d.Payments);
        }
        catch (Exception)
        {
        }

        try
        {
            result.CropsJson = JsonSerializer.Serialize(d.Crops);
        }
        catch (Exception)
        {
        }

        return result;
    }
}
