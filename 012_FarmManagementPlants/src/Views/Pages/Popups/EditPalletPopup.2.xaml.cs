using FarmManagement.Plants.Views.Pages.Popups;
using FarmManagement.MauiShared.Extensions;
using FarmManagement.AppViewModels.UI;

namespace FarmManagement.Plants.Views.Pages.Popups;

public partial class EditPalletPopup : AwaitablePopupPage
{
	private EditPalletPopupViewModel model;

    public EditPalletPopup(EditPalletPopupViewModel model)
    {
        InitializeComponent();
        BindingContext = model;

        this.model = model;
	}

    
    protected override async void AfterShowAsync()
    {
        
    }

    public async Task Initialize(FarmManagement.Models.Plants.OrderPallet pallet = null)
    {
        await model.Initialize(pallet);
    }

    private async void Save_new_clicked(object sender, EventArgs e)
    {
        await model.Save();
        Close(model.Result);
    }

    private async void Calculate_clicked(object sender, EventArgs e)
    {
        model.CalulcateAmountFromTray();
    }

    private async void Apply_edit_clicked(object sender, EventArgs e)
    {
        await model.ApplyEditToPallet();
    }
}
