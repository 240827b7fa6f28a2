/*
 * Converts harvest locations between the SQLite row and the shared model. It copies the Id, name
 * and sync state, then the remaining sync fields through the base helpers.
 */
using System.Threading.Tasks;
using FarmManagement.Core.ViewBuilder;

namespace FarmManagement.DbModels.Builder;

public class HarvestLocationDbViewModelBuilder : DbBaseViewModelBuilder, IViewModelBuilder<HarvestLocation, FarmManagement.Models.HarvestLocation>
{
    public async Task<FarmManagement.Models.HarvestLocation> BuildModel(HarvestLocation dbModel)
    {
        var result = new FarmManagement.Models.HarvestLocation
        {
            Id = dbModel.Id,
            IsSynchronized = dbModel.IsSynchronized,
            Name = dbModel.Name
        };
        SetSyncProperties(result, dbModel);
        return result;
    }

    public async Task<HarvestLocation> BuildViewModel(FarmManagement.Models.HarvestLocation model)
    {
        // Abbreviation is not copied, so the new row derives it from the capital letters of Name
        // when it is read.
        var result = new HarvestLocation
        {
            Id = model.Id,
            IsSynchronized = model.IsSynchronized,
            Name = model.Name
        };
        SetDbProperties(result, model);
        return result;
    }
}
