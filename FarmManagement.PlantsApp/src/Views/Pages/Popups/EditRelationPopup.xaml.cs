/*
 * Code-behind for the relation edit popup: it binds the supplied view model, forwards Initialize
 * to it, and on save lets the model persist, then closes the popup returning the edited item.
 */
using FarmManagement.AppViewModels.UI;
using FarmManagement.MauiShared.Extensions;
using FarmManagement.Plants.Views.Pages.Popups;

namespace FarmManagement.Plants.Views.Pages.Popups;

public partial class EditRelationPopup : AwaitablePopupPage
{
    EditRelationPopupViewModel model;

    public EditRelationPopup(EditRelationPopupViewModel model)
    {
        InitializeComponent();
        BindingContext = model;
        this.model = model;
    }

    protected override async void AfterShowAsync()
    {

    }

    public async Task Initialize(RelationViewModel relation)
    {
        await model.Initialize(relation);
    }

    private async void Save_new_clicked(object sender, EventArgs e)
    {
        await model.Save();
        Close(model.EditItem);
    }
}
