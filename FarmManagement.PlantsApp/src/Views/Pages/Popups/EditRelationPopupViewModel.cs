/*
 * Edits a relation's name through a separate Name value. Initialize adopts the given view model
 * and copies its name, and Save writes Name back, builds a Relation model from the view model and
 * stores it when building succeeds.
 */
using FarmManagement.AppViewModels;
using FarmManagement.AppViewModels.UI;
using FarmManagement.Business.Data;
using FarmManagement.Business.Data.Plants;
using FarmManagement.Core.DotNetExtensions;
using FarmManagement.Core.ViewBuilder;
using FarmManagement.Models.Plants;
using FarmManagement.PlantsApp.ViewModels.Builders;

namespace FarmManagement.Plants.Views.Pages.Popups;

public class EditRelationPopupViewModel : BasicViewModel
{
    private readonly RelationHandler relationHandler;
    private readonly ViewModelBuilder viewModelBuilder;

    public RelationViewModel EditItem { get; set; }
    public Observable<string> Name { get; set; } = new Observable<string>();

    public EditRelationPopupViewModel(RelationHandler relationHandler, ViewModelBuilder viewModelBuilder)
    {
        IsLoaded = true;
        // Provides an empty item until Initialize replaces it with the relation being edited.
        EditItem = new();
        this.relationHandler = relationHandler;
        this.viewModelBuilder = viewModelBuilder;
    }

    internal async Task Initialize(RelationViewModel relation)
    {
        EditItem = relation;
        Name.Value = relation.Name;
    }

    internal async Task Save()
    {
        // Edits to Name reach EditItem only here, so the caller's view model keeps its old name
        // until Save runs.
        EditItem.Name.Value = Name.Value;
        Relation relation = await viewModelBuilder.BuildModel<Relation, RelationViewModel>(EditItem);
        // A null build result skips storing, and the edited name still remains on EditItem.
        if(relation != null)
        {
            await relationHandler.Save(relation);
        }
    }
}
