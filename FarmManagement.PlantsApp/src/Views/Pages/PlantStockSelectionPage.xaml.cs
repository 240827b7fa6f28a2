using FarmManagement.Extensions;
using FarmManagement.MauiShared;
using FarmManagement.MauiShared.Controls;
using FarmManagement.PlantsApp.ViewModels;



namespace FarmManagement.Plants.Views.Pages;

public partial class PlantStockSelectionPage : ContentPage, INavigatedComponent, 
                                                            IMauiResumableComponent

{
    public const string Path = "PlantStock/page";
    public string Url => Path;
    
    private readonly PlantStockSelectionPageViewModel plantPlantingViewModel;
    public PlantStockSelectionPage(PlantStockSelectionPageViewModel plantSourcesViewModel)
    {
        InitializeComponent();

        plantPlantingViewModel = plantSourcesViewModel;

        BindingContext = plantSourcesViewModel;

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
        plantPlantingViewModel.Initialize();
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
        datePicker.Initialize();
        await plantPlantingViewModel.Initialize();
    }

    private async void Button_Clicked(object sender, EventArgs e)
    {
        await plantPlantingViewModel.Save();
    }

    
    private void ToolbarDate_Clicked(object sender, EventArgs e)
    {
        datePicker.PickDate();
    }

    private void button_addNew_Clicked(object sender, EventArgs e)
    {
        var date = new StockActionViewModel();
        plantPlantingViewModel.Edit(date);
    }

    private void delete_clicked(object? sender, EventArgs e)
    {
        var vm = (sender as Button)?.BindingContext as StockActionViewModel;

        plantPlantingViewModel.Delete(vm);
    }

    private void edit_clicked(object? sender, EventArgs e)
    {
        var vm = (sender as Button)?.BindingContext as StockActionViewModel;

        plantPlantingViewModel.Edit(vm);
    }
}
