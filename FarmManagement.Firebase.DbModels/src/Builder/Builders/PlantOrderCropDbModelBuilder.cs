/*
 * Converts plant order crop lines between the database shape, with flat CropId and CropVarietyId,
 * and the model shape, with a nested CropIdentifier; Amount and Price are copied unchanged. Both
 * methods are async but finish without awaiting anything.
 */
using System.Threading.Tasks;
using FarmManagement.Core.ViewBuilder;
using FarmManagement.Models.Plants;

namespace FarmManagement.Firebase.DbModels.Builder.Builders
{
    public class PlantOrderCropDbModelBuilder : BaseViewModelBuilder, IViewModelBuilder<Firebase.DbModels.Plants.PlantOrderCrop, FarmManagement.Models.Plants.PlantOrderCrop>
    {
        public async Task<FarmManagement.Models.Plants.PlantOrderCrop> BuildModel(Firebase.DbModels.Plants.PlantOrderCrop d)
        {
            return new FarmManagement.Models.Plants.PlantOrderCrop
            {
                Crop = new CropIdentifier { CropId = d.CropId, CropVarietyId = d.CropVarietyId },
                Amount = d.Amount,
                Price = d.Price,
            };
        }

        public async Task<Firebase.DbModels.Plants.PlantOrderCrop> BuildViewModel(FarmManagement.Models.Plants.PlantOrderCrop d)
        {
            return new Firebase.DbModels.Plants.PlantOrderCrop
            {
                CropId = d.Crop.CropId,
                CropVarietyId = d.Crop.CropVarietyId,
                Amount = d.Amount,
                Price = d.Price,
            };
        }
    }
}
