/*
 * Converts box types between the SQLite row and the shared model, pairing the row's Weight with
 * the model's Amount.
 */
using System.Threading.Tasks;
using FarmManagement.Core.ViewBuilder;

namespace FarmManagement.DbModels.Builder;

public class BoxDbViewModelBuilder : DbBaseViewModelBuilder, IViewModelBuilder<BoxType, Models.BoxType>
{
    public async Task<Models.BoxType> BuildModel(BoxType d)
    {
        // SetSyncProperties below sets IsSynchronized again with the same value and also fills Id,
        // IsDeleted, Timestamp and ChangedBy.
        var result = new Models.BoxType
        {
            Name = d.Name,
            IsSynchronized = d.IsSynchronized,
            Priority = d.Priority,
            UsedFor = d.UsedFor,
            Amount = d.Weight
        };
        SetSyncProperties(result, d);
        return result;
    }

    public async Task<BoxType> BuildViewModel(Models.BoxType model)
    {
        var result = new BoxType
        {
            Name = model.Name,
            IsSynchronized = model.IsSynchronized,
            Priority = model.Priority,
            UsedFor = model.UsedFor,
            Weight = model.Amount
        };
        SetDbProperties(result, model);
        return result;
    }
}
