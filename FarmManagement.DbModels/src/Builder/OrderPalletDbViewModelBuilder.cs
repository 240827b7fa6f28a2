/*
 * Converts order pallets between LocalOrderPallet rows and the OrderPallet model. It copies the
 * order, the shipment and the creation date, then the sync fields through the base helpers.
 */
using FarmManagement.Core.ViewBuilder;
using FarmManagement.DbModels.Plants;
using FarmManagement.Models.Plants;
using System.Threading.Tasks;

namespace FarmManagement.DbModels.Builder;

public class OrderPalletDbViewModelBuilder : DbBaseViewModelBuilder, IViewModelBuilder<LocalOrderPallet, OrderPallet>
{
    public async Task<OrderPallet> BuildModel(LocalOrderPallet d)
    {
        var result = new OrderPallet
        {
            OrderId = d.OrderId,
            ShipmentId = d.ShipmentId,
            Created = d.Created,
        };
        SetSyncProperties(result, d);
        return result;
    }
    public async Task<LocalOrderPallet> BuildViewModel(OrderPallet d)
    {
        // A null ShipmentId stays null, since the row allows it.
        var result = new LocalOrderPallet
        {
            OrderId = d.OrderId,
            ShipmentId = d.ShipmentId,
            Created = d.Created,
        };
        SetDbProperties(result, d);
        return result;
    }
}
