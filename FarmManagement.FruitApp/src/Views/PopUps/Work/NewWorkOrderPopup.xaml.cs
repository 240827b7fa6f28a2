/*
 * Collects a new work order in a popup. Callers set the context properties before the popup is
 * shown, and BeforeShowAsync hands them to the view model. Saving closes the popup with the view
 * model's result only when that result is non-null. Cancelling closes it with null, and a location
 * change makes the view model reload its sectors.
 */
using FarmManagement.MauiShared.Extensions;
using FarmManagement.Models;

namespace FarmManagement.Views.PopUps.Work;

public partial class NewWorkOrderPopup : AwaitablePopupPage
{
    private readonly NewWorkOrderPopupViewModel viewModel;

    public string? BoxId { get; internal set; }
    public string? CropId { get; internal set; }
    public string? CropVarietyId { get; internal set; }
    public string? TeamLeaderId { get; set; }
    public RegistrationType? RegistrationType { get; internal set; }

    public NewWorkOrderPopup(NewWorkOrderPopupViewModel model)
	{
		InitializeComponent();
        this.viewModel = model;
        BindingContext = model;
        // Background clicks do not dismiss the popup, so it ends only through the save or cancel
        // handlers.
        CloseWhenBackgroundIsClicked = false;
    }

    protected override void BeforeShowAsync()
    {
        this.viewModel.InitValues(BoxId, CropId, CropVarietyId, TeamLeaderId,RegistrationType);
    }

    async void SaveButton_Tapped(object sender, EventArgs e)
    {
        var save = await this.viewModel.Save();

        // A null result from Save leaves the popup open.
        if (save is not null)
        {
            Close(save);
        }
    }

    void locationPicker_SelectedIndexChanged(object sender, EventArgs e)
    {
        this.viewModel.ReloadSectors();
    }

    void CancelButton_Tapped(object sender, EventArgs e)
    {
        Close(null);
    }
}
