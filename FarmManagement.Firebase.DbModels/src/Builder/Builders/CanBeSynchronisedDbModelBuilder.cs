/*
 * Converts only the sync metadata, namely Id, timestamp, deletion flag and ChangedBy, between a
 * bare FirebaseModel and Models.CanBeSyncronized.
 */
using System.Threading.Tasks;
using FarmManagement.Core.ViewBuilder;

namespace FarmManagement.Firebase.DbModels.Builder.Builders;

public class CanBeSynchronisedDbModelBuilder : BaseViewModelBuilder, IViewModelBuilder<FirebaseModel, Models.CanBeSyncronized>
{
    public async Task<Models.CanBeSyncronized> BuildModel(FirebaseModel d)
    {
        var model = new Models.CanBeSyncronized();
        // Also sets IsSynchronized to true on the new model.
        d.SetToModel(model);
        return model;
    }

    public async Task<FirebaseModel> BuildViewModel(Models.CanBeSyncronized d)
    {
        var model = new FirebaseModel();
        model.LoadFromModel(d);
        return model;
    }
}
