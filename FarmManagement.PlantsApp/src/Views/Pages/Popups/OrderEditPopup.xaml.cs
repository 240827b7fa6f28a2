/*
 * Presents an order-editing popup whose view model does all loading, crop-row editing and saving,
 * while the page only forwards button clicks to it. Callers await Initialize with the order first,
 * and both save buttons close the popup once saving finishes.
 */
using FarmManagement.Core.Language;
using FarmManagement.PlantsApp.ViewModels;
using System;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using FarmManagement.MauiShared.Extensions;

namespace FarmManagement.Plants.Views.Pages.Popups;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class OrderEditPopup : AwaitablePopupPage
{
	OrderEditPopupViewModel model;

	public OrderEditPopup(OrderEditPopupViewModel model)
	{
		InitializeComponent();
		BindingContext = model;
		this.model = model;
	}

	protected override async void AfterShowAsync()
	{
    }

	public async Task Initialize(PlantOrderViewModel order)
	{
		await model.Initialize(order);
	}

    #region Events

    private async void Save_new_clicked(object sender, EventArgs e)
    {
        // Close runs only after Save completes, so an exception from Save leaves the popup open.
        await model.Save();
        Close(true);
    }

    private async void Save_Clicked(object sender, EventArgs e)
    {
        await model.Save();
        Close(true);
    }

    private async void edit_plant_clicked(object sender, EventArgs e)
    {
        // The button's BindingContext supplies the crop entry to edit, and the as cast turns a
        // context of any other type into null.
        var row = (sender as Button).BindingContext as PlantOrderCropViewModel;

        await this.model.Edit(row);
    }

    private void add_plant_clicked(object sender, EventArgs e)
    {
        this.model.New();
    }

    private void remove_plant_clicked(object sender, EventArgs e)
    {
        var row = (sender as Button).BindingContext as PlantOrderCropViewModel;
        this.model.Delete(row);
    }

    #endregion


}
