/*
 * Popup for editing one crop of a plant order: the caller awaits Initialize with the crop, and the
 * Save button awaits the view model's save before passing its edited item to Close.
 */
using CommunityToolkit.Maui.Markup;
using FarmManagement.MauiShared.Extensions;
using FarmManagement.PlantsApp.ViewModels;
using Mopups.Pages;
using static CommunityToolkit.Maui.Markup.GridRowsColumns;

namespace FarmManagement.Plants.Views.Pages.Popups;

public partial class OrderEditCropPopup : AwaitablePopupPage
{
	OrderEditCropPopupViewModel model;

	public OrderEditCropPopup(OrderEditCropPopupViewModel model)
	{
		InitializeComponent();

		BindingContext = model;
		this.model = model;
	}

	protected override async void AfterShowAsync()
	{
	}

	public async Task Initialize(PlantOrderCropViewModel orderCrop)
	{
		await model.Initialize(orderCrop);
	}

	private async void Save_Clicked(object sender, EventArgs e)
	{
		// Awaiting here means Close runs only after Save finishes.
		await model.Save();

		Close(model.editItem);
	}
}
