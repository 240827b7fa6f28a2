/*
 * Copies Name, MBNumber, origin relation, crop, crop variety and parent ids both ways plus the
 * sync fields, field for field. A field added to PlantSource needs adding to both methods.
 */
using FarmManagement.Core.ViewBuilder;
using FarmManagement.Models.Plants;

namespace FarmManagement.PlantsApp.ViewModels.Builders;

public class PlantSourceViewModelBuilder : PlantBaseViewModelBuilder, IViewModelBuilder<PlantSourceViewModel, PlantSource>
{
    public async Task<PlantSource> BuildModel(PlantSourceViewModel model)
        => SetSyncProperties(new PlantSource
        {
            Name = model.Name,
            MBNumber = model.MBNumber,
            OriginRelationId = model.OriginRelationId,
            CropId = model.CropId,
            CropVarietyId = model.CropVarietyId,
            ParentId = model.ParentId
        }, model);

    public async Task<PlantSourceViewModel> BuildViewModel(PlantSource model)
        => SetSyncProperties(new PlantSourceViewModel
        {
            Name = model.Name,
            MBNumber = model.MBNumber,
            OriginRelationId = model.OriginRelationId,
            CropId = model.CropId,
            CropVarietyId = model.CropVarietyId,
            ParentId = model.ParentId
        }, model);
}
