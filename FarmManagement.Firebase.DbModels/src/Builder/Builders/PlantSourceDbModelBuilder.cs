/*
 * Maps plant sources between Firebase.DbModels.Plants.PlantSource and
 * FarmManagement.Models.Plants.PlantSource. The crop, variety, origin relation and parent
 * references are copied as plain ids with no lookup, then SetToModel or LoadFromModel is applied
 * to the new object.
 */
using System.Threading.Tasks;
using FarmManagement.Core.ViewBuilder;
using FarmManagement.Firebase.DbModels.Builder;
using FarmManagement.Firebase.DbModels.Plants;
using FarmManagement.Models;

namespace FarmManagement.Firebase.DbModels.Builder.Builders
{
    public class PlantSourceDbModelBuilder : BaseViewModelBuilder, IViewModelBuilder<Firebase.DbModels.Plants.PlantSource, FarmManagement.Models.Plants.PlantSource>
    {
        public async Task<FarmManagement.Models.Plants.PlantSource> BuildModel(Firebase.DbModels.Plants.PlantSource d)
        {
            // ParentId is copied as a bare value; this builder does not load or check the parent
            // it points to.
            var result = new FarmManagement.Models.Plants.PlantSource
            {
                CropId = d.CropId,
                CropVarietyId = d.CropVarietyId,
                MBNumber = d.MBNumber,
                Name = d.Name,
                OriginRelationId = d.OriginRelationId,
                ParentId = d.ParentId,
            };

            d.SetToModel(result);
            return result;
        }

        public async Task<Firebase.DbModels.Plants.PlantSource> BuildViewModel(FarmManagement.Models.Plants.PlantSource d)
        {
            var result = new Firebase.DbModels.Plants.PlantSource
            {
                CropId = d.CropId,
                CropVarietyId = d.CropVarietyId,
                MBNumber = d.MBNumber,
                Name = d.Name,
                OriginRelationId = d.OriginRelationId,
                ParentId = d.ParentId,
            };

            // Called after the initializer, so values it sets override those copied above.
            result.LoadFromModel(d);
            return result;
        }
    }
}
