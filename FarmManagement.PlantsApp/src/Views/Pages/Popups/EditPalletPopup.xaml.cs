/*
 * Popup code-behind for editing an order pallet: buttons set flags on the view model for adding
 * plants and opening the tray calculator, apply calculations or edits, and Save closes the popup
 * with the view model's result.
 */
using FarmManagement.MauiShared.Extensions;
using FarmManagement.Models.Plants;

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

    /// <summary>
    /// The pallet, or null when omitted, is handed to the view model before use.
    /// </summary>
    public async Task Initialize(OrderPallet pallet = null)
    {
        await model.Initialize(pallet);
    }

    private async void Save_new_clicked(object sender, EventArgs e)
    {
        // Close runs only after the save has completed.
        await model.Save();
        Close(model.Result);
    }

    private void add_plants_clicked(object sender, EventArgs e)
    {
        model.AddingPlants.Value = true;
    }

    private void button_calculate_clicked(object sender, EventArgs e)
    {
        model.TrayCalculatorOpen.Value = true;
    }

    private void button_applyCalculation_clicked(object sender, EventArgs e)
    {
        model.CalculateAmountFromTray();
    }

    /// <summary>
    /// Starts the edit without awaiting it; Apply_edit_clicked awaits the same call.
    /// </summary>
    private void apply_plants_clicked(object sender, EventArgs e)
    {
        model.ApplyEditToPallet();
    }

    private async void Calculate_clicked(object sender, EventArgs e)
    {
        model.CalculateAmountFromTray();
    }

    private async void Apply_edit_clicked(object sender, EventArgs e)
    {
        await model.ApplyEditToPallet();
    }
}
