/*
 * Maps plant shipping actions between the Plants storage PlantShippingAction and the
 * FarmManagement.Models.Plants one. It copies four fields by hand, then calls SetToModel or
 * LoadFromModel on the result.
 */
using System.Threading.Tasks;
using FarmManagement.Core.ViewBuilder;
using FarmManagement.Firebase.DbModels.Builder;
using FarmManagement.Firebase.DbModels.Plants;
using FarmManagement.Models;

namespace FarmManagement.Firebase.DbModels.Builder.Builders
{
    public class PlantshippingActionDbModelBuilder : BaseViewModelBuilder, IViewModelBuilder<Firebase.DbModels.Plants.PlantShippingAction, FarmManagement.Models.Plants.PlantShippingAction>
    {
        public async Task<FarmManagement.Models.Plants.PlantShippingAction> BuildModel(PlantShippingAction d)
        {
            // Pallets is assigned directly rather than converted item by item, unlike the crop
            // lines in PlantOrderDbModelBuilder.
            var result = new FarmManagement.Models.Plants.PlantShippingAction
            {
                Cmr = d.Cmr,
                Pallets = d.Pallets,
                RelationId = d.RelationId,
                ShippedDate = d.ShippedDate,
            };

            d.SetToModel(result);
            return result;
        }

        public async Task<Firebase.DbModels.Plants.PlantShippingAction> BuildViewModel(FarmManagement.Models.Plants.PlantShippingAction d)
        {
            var result = new PlantShippingAction
            {
                Cmr = d.Cmr,
                Pallets = d.Pallets,
                RelationId = d.RelationId,
                ShippedDate = d.ShippedDate,
            };

            // Runs last, so it can override the copied fields. The async methods never await and
            // complete synchronously.
            result.LoadFromModel(d);
            return result;
        }
    }
}
