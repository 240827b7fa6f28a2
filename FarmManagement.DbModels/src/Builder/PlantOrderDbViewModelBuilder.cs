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
        var e = new PlantOrder
        {
            IsSynchronized = d.IsSynchronized,
            DeliveryDate = d.DeliveryDate,
            CreatedDate = d.CreatedDate,
            RelationId = d.RelationId
        };

        SetSyncProperties(e, d);

        try
        {
            e.Payments = JsonSerializer.Deserialize<Payment[]>(d.PaymentsJson);
        }
        catch (Exception)
        {
        }

        try
        {
            e.Crops = JsonSerializer.Deserialize<PlantOrderCrop[]>(d.CropsJson);
        }
        catch (Exception)
        {
        }

        return e;
    }

    public async Task<LocalPlantOrder> BuildViewModel(PlantOrder d)
    {
        var e = new LocalPlantOrder
        {
            IsSynchronized = d.IsSynchronized,
            DeliveryDate = d.DeliveryDate,
            CreatedDate = d.CreatedDate,
            RelationId = d.RelationId
        };

        SetDbProperties(e, d);

        try
        {
            e.PaymentsJson = JsonSerializer.Serialize(d.Payments);
        }
        catch (Exception)
        {
        }

        try
        {
            e.CropsJson = JsonSerializer.Serialize(d.Crops);
        }
        catch (Exception)
        {
        }

        return e;
    }
}
