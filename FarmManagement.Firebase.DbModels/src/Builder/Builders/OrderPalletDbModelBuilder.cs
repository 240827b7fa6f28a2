/*
 * Maps order pallets between the Plants storage OrderPallet and
 * FarmManagement.Models.Plants.OrderPallet. It copies the four pallet fields by hand, then calls
 * SetToModel or LoadFromModel on the result.
 */
using System.Threading.Tasks;
using FarmManagement.Core.ViewBuilder;
using FarmManagement.Firebase.DbModels.Builder;
using FarmManagement.Firebase.DbModels.Plants;
using FarmManagement.Models;

namespace FarmManagement.Firebase.DbModels.Builder.Builders
{
    public class OrderPalletDbModelBuilder : BaseViewModelBuilder, IViewModelBuilder<OrderPallet, FarmManagement.Models.Plants.OrderPallet>
    {
        public async Task<FarmManagement.Models.Plants.OrderPallet> BuildModel(OrderPallet d)
        {
            var result = new FarmManagement.Models.Plants.OrderPallet
            {
                Created = d.Created,
                IsDeleted = d.IsDeleted,
                OrderId = d.OrderId,
                ShipmentId = d.ShipmentId,
            };

            // Runs after the initializer, so a value it sets on the result replaces the one copied
            // above. The async method has no await and completes synchronously.
            d.SetToModel(result);
            return result;
        }

        public async Task<OrderPallet> BuildViewModel(FarmManagement.Models.Plants.OrderPallet d)
        {
            var result = new OrderPallet
            {
                Created = d.Created,
                IsDeleted = d.IsDeleted,
                OrderId = d.OrderId,
                ShipmentId = d.ShipmentId,
            };

            result.LoadFromModel(d);
            return result;
        }
    }
}
