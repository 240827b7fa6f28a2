/*
 * Converts harvest sectors between the SQLite row and the shared model. It copies the sector type,
 * the crop, variety, cycle and location ids, the name and the sort order, then the sync fields
 * through the base helpers. Nullable ids pass through as null.
 */
using System.Threading.Tasks;
using FarmManagement.Core.ViewBuilder;

namespace FarmManagement.DbModels.Builder;

public class HarvestSectorDbViewModelBuilder : DbBaseViewModelBuilder, IViewModelBuilder<HarvestSector, FarmManagement.Models.HarvestSector>
{
    public async Task<FarmManagement.Models.HarvestSector> BuildModel(HarvestSector dbModel)
    {
        var result = new FarmManagement.Models.HarvestSector
        {
            SectorType = dbModel.SectorType,
            CropId = dbModel.CropId,
            CropVarietyId = dbModel.CropVarietyId,
            CropCycleId = dbModel.CropCycleId,
            LocationId = dbModel.LocationId,
            Name = dbModel.Name,
            SortOrder = dbModel.SortOrder
        };
        SetSyncProperties(result, dbModel);
        return result;
    }

    public async Task<HarvestSector> BuildViewModel(FarmManagement.Models.HarvestSector model)
    {
        var result = new HarvestSector
        {
            SectorType = model.SectorType,
            CropCycleId = model.CropCycleId,
            CropId = model.CropId,
            CropVarietyId = model.CropVarietyId,
            LocationId = model.LocationId,
            Name = model.Name,
            SortOrder = model.SortOrder
        };
        // Runs after the initializer, so the row's Id and its DatabaseId key come from the model.
        SetDbProperties(result, model);
        return result;
    }
}
