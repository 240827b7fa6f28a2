/*
 * Maps harvest sectors between the stored HarvestSector and the FarmManagement.Models one. The
 * only real conversion is SortOrder, which is kept as a string in storage and as a double in the
 * model.
 */
using System.Threading.Tasks;
using FarmManagement.Core.ViewBuilder;
using FarmManagement.Firebase.DbModels.Fruit;

namespace FarmManagement.Firebase.DbModels.Builder.Builders
{
    public class HarvestSectorDbModelBuilder : BaseViewModelBuilder, IViewModelBuilder<HarvestSector, FarmManagement.Models.HarvestSector>
    {
        public Task<FarmManagement.Models.HarvestSector> BuildModel(HarvestSector d)
        {
            // TryParse uses the current culture and leaves 0 on failure, so "2.5" gives 2.5, while
            // null, empty or "abc" silently become 0 instead of throwing.
            double.TryParse(d.SortOrder, out var sortOrder);

            var result = new FarmManagement.Models.HarvestSector
            {
                Name = d.Name,
                CropCycleId = d.CropCycleId,
                CropId = d.CropId,
                CropVarietyId = d.CropVarietyId,
                LocationId = d.LocationId,
                SectorType = d.SectorType,
                SortOrder = sortOrder,
            };
            d.SetToModel(result);
            return Task.FromResult(result);
        }

        public Task<HarvestSector> BuildViewModel(FarmManagement.Models.HarvestSector d)
        {
            var result = new HarvestSector
            {
                Name = d.Name,
                CropCycleId = d.CropCycleId,
                CropId = d.CropId,
                CropVarietyId = d.CropVarietyId,
                LocationId = d.LocationId,
                SectorType = d.SectorType,
                SortOrder = d.SortOrder.ToString(),
            };
            result.LoadFromModel(d);
            return Task.FromResult(result);
        }
    }
}
