/*
 * Converts between the Relation model and its view model in both directions, copying the id, sync,
 * deletion and self flags unchanged. Only the name changes shape: it is wrapped in an Observable
 * for the view and read back to a plain string through a cast.
 */
using FarmManagement.AppViewModels.UI;
using FarmManagement.Core.ViewBuilder;
using FarmManagement.Models.Plants;

namespace FarmManagement.AppViewModels.Builders;

public class RelationViewModelBuilder : BaseViewModelBuilder, IViewModelBuilder<RelationViewModel, Relation>
{
    public async Task<Relation> BuildModel(RelationViewModel model) 
        => new Relation()
        {
            Name = (string)model.Name,
            Id = model.Id,
            IsSynchronized = model.IsSynchronized,
            IsDeleted = model.IsDeleted,
            IsSelf = model.IsSelf
        };

    public async Task<RelationViewModel> BuildViewModel(Relation model) 
        => new RelationViewModel()
        {
            Name = { Value = model.Name },
            Id = model.Id,
            IsSynchronized = model.IsSynchronized,
            IsDeleted = model.IsDeleted,
            IsSelf = model.IsSelf
        };
}
