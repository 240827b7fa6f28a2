/*
 * Converts crop types between the Firebase record and Models.CropType by copying the name, default
 * box and variety list, then the sync metadata. Results are wrapped with Task.FromResult instead
 * of using async.
 */
using System.Threading.Tasks;
using FarmManagement.Core.ViewBuilder;

namespace FarmManagement.Firebase.DbModels.Builder.Builders;

public class CropTypeDbModelBuilder : BaseViewModelBuilder, IViewModelBuilder<CropType, Models.CropType>
{
    public Task<Models.CropType> BuildModel(CropType d)
    {
        var model = new Models.CropType
        {
            DefaultBoxId = d.DefaultBoxId,
            Name = d.Name,
            CropVarieties = d.CropVarieties
        };
        d.SetToModel(model);
        return Task.FromResult(model);
    }

    public Task<CropType> BuildViewModel(Models.CropType d)
    {
        var model = new CropType
        {
            DefaultBoxId = d.DefaultBoxId,
            Name = d.Name,
            CropVarieties = d.CropVarieties
        };
        // Copies Id, Timestamp, IsDeleted and ChangedBy back onto the record.
        model.LoadFromModel(d);
        return Task.FromResult(model);
    }
}
