/*
 * Maps relations between LocalRelation and Relation by copying only IsSynchronized, IsSelf and
 * Name, then calls the base helper for the chosen direction.
 */
using FarmManagement.Core.ViewBuilder;
using FarmManagement.DbModels.Plants;
using FarmManagement.Models.Plants;

namespace FarmManagement.DbModels.Builder;

public class RelationDbViewModelBuilder : DbBaseViewModelBuilder,
    IViewModelBuilder<LocalRelation, Relation>
{
    public async Task<Relation> BuildModel(LocalRelation d)
    {
        var model = new Relation
        {
            IsSynchronized = d.IsSynchronized,
            IsSelf = d.IsSelf,
            Name = d.Name
        };

        // Runs after the initializer, so it can override the copied IsSynchronized.
        SetSyncProperties(model, d);

        return model;
    }

    public async Task<LocalRelation> BuildViewModel(Relation d)
    {
        var model = new LocalRelation
        {
            IsSynchronized = d.IsSynchronized,
            IsSelf = d.IsSelf,
            Name = d.Name
        };

        SetDbProperties(model, d);

        return model;
    }
}
