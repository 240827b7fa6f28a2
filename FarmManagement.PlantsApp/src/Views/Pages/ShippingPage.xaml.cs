/*
 * Code-behind for the plant shipping page: it binds its view model, initializes it on navigation,
 * and passes save, new, edit and delete clicks on to it.
 */
using FarmManagement.Extensions;
using FarmManagement.MauiShared;
using FarmManagement.PlantsApp.ViewModels;

namespace FarmManagement.Plants.Views.Pages;

public partial class ShippingPage : ContentPage, INavigatedComponent
{
    public const string Path = "plantshipping/page";

    private readonly ShippingPageViewModel viewModel;

    public ShippingPage(ShippingPageViewModel viewModel)
    {
        InitializeComponent();
        this.viewModel = viewModel;
        BindingContext = viewModel;
    }

    public async Task Navigated()
    {
        await viewModel.Initialize();
    }

    private async void Save_clicked(object sender, EventArgs e)
    {
        await viewModel.Save();
    }

    private void button_addNew_Clicked(object sender, EventArgs e)
    {
        viewModel.New();
    }

    private void edit_clicked(object sender, EventArgs e)
    {
        // The sender must be a Button bound to a PlantShippingActionViewModel; a binding context
        // of another type throws an invalid cast exception.
        viewModel.Edit((PlantShippingActionViewModel)((Button)sender).BindingContext);
    }

    private void delete_clicked(object sender, EventArgs e)
    {
        viewModel.Delete((PlantShippingActionViewModel)((Button)sender).BindingContext);
    }
}
