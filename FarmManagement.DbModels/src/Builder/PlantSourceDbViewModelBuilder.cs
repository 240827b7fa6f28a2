/*
 * Copies plant source fields unchanged between LocalPlantSource and PlantSource: parent, crop,
 * variety, MB number, name, origin relation and the sync flag, with no JSON columns involved. Each
 * direction finishes with its base helper, SetSyncProperties for BuildModel and SetDbProperties
 * for BuildViewModel.
 */
using FarmManagement.Core.ViewBuilder;
using FarmManagement.DbModels.Plants;
using FarmManagement.Models.Plants;

namespace FarmManagement.DbModels.Builder;

public class PlantSourceDbViewModelBuilder : DbBaseViewModelBuilder,
    IViewModelBuilder<LocalPlantSource, PlantSource>
{
    public async Task<PlantSource> BuildModel(LocalPlantSource d)
    {
        // IsSynchronized is copied here and the base helper runs afterwards, so if that helper
        // also sets the flag, its value wins.
        var model = new PlantSource
        {
            ParentId = d.ParentId,
            CropId = d.CropId,
            CropVarietyId = d.CropVarietyId,
            IsSynchronized = d.IsSynchronized,
            MBNumber = d.MBNumber,
            Name = d.Name,
            OriginRelationId = d.OriginRelationId
        };

        SetSyncProperties(model, d);

        return model;
    }

    public async Task<LocalPlantSource> BuildViewModel(PlantSource d)
    {
        var model = new LocalPlantSource
        {
            ParentId = d.ParentId,
            CropId = d.CropId,
            CropVarietyId = d.CropVarietyId,
            IsSynchronized = d.IsSynchronized,
            MBNumber = d.MBNumber,
            Name = d.Name,
            OriginRelationId = d.OriginRelationId
        };

        SetDbProperties(model, d);

        return model;
    }
}
