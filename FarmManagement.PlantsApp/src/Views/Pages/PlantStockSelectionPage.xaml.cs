/*
 * Code-behind for the page that records sprout stock actions: it binds the page to its view model,
 * reloads it whenever the page appears, is navigated to or a day is picked, and forwards add,
 * edit, delete and save buttons to the view model.
 */
using FarmManagement.Extensions;
using FarmManagement.MauiShared;
using FarmManagement.MauiShared.Controls;
using FarmManagement.PlantsApp.ViewModels;



namespace FarmManagement.Plants.Views.Pages;

public partial class PlantStockSelectionPage : ContentPage, INavigatedComponent, 
                                                            IMauiResumableComponent

{
    /// <summary>
    /// Used with a leading double slash in Go, which makes the Shell navigation absolute.
    /// </summary>
    public const string Path = "PlantStock/page";
    public string Url => Path;
    
    private readonly PlantStockSelectionPageViewModel viewModel;
    public PlantStockSelectionPage(PlantStockSelectionPageViewModel viewModel)
    {
        InitializeComponent();

        this.viewModel = viewModel;

        BindingContext = viewModel;

        datePicker.DaySelected += DatePicker_DaySelected;
        datePicker.Initialize();      
    }

    public static void Go()
    {
        Shell.Current.GoToAsync("//" + Path);
    }
    protected override async void OnAppearing()
    {
        base.OnAppearing();
        Shell.Current.FlyoutIsPresented = false;
        await ((PlantStockSelectionPageViewModel)BindingContext).Initialize();
    }

    private void DatePicker_DaySelected(object? sender, DateTime e)
    {        
        // Reloads for the picked day; the returned task is not awaited.
        viewModel.Initialize();
    }

    
    public async Task ApplicationResumed()
    {
        await Task.CompletedTask;
    }

    public async Task ApplicationStopped()
    {
        await Task.CompletedTask;
    }

    public async Task Navigated()
    {
        // The date picker is reinitialized before the view model loads data for the active date.
        datePicker.Initialize();
        await viewModel.Initialize();
    }

    private async void Button_Clicked(object sender, EventArgs e)
    {
        await viewModel.Save();
    }

    
    private void ToolbarDate_Clicked(object sender, EventArgs e)
    {
        datePicker.PickDate();
    }

    private void button_addNew_Clicked(object sender, EventArgs e)
    {
        // A blank item has no person and a minimum date, so Save fills in the current user and
        // active date.
        var vm = new StockActionViewModel();
        viewModel.Edit(vm);
    }

    private void delete_clicked(object? sender, EventArgs e)
    {
        // The row's BindingContext is the item; a sender that is not a button or is bound to
        // another type yields null.
        var vm = (sender as Button)?.BindingContext as StockActionViewModel;

        viewModel.Delete(vm);
    }

    private void edit_clicked(object? sender, EventArgs e)
    {
        var vm = (sender as Button)?.BindingContext as StockActionViewModel;

        viewModel.Edit(vm);
    }
}
