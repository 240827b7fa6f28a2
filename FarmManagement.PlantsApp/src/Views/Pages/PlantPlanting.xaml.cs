/*
 * Code-behind for a page where plantings for a chosen day are listed and edited, with all data
 * work handed to the injected view model. Picking a day, or navigating to the page, reloads the
 * view model. The Save, add, edit and delete buttons pass their items to the view model. The
 * resume and stop hooks do nothing.
 */
using FarmManagement.Extensions;
using FarmManagement.MauiShared;
using FarmManagement.Plants.Views.Pages.Support;
using FarmManagement.PlantsApp.ViewModels;

namespace FarmManagement.Plants.Views.Pages;

public partial class PlantPlanting : ContentPage, INavigatedComponent, IMauiResumableComponent
{
    public const string Path = "PlantPlanting/page";

    private readonly PlantPlantingViewModel plantPlantingViewModel;
    public string Url => Path;

    public PlantPlanting(PlantPlantingViewModel viewModel)
    {
        InitializeComponent();
        plantPlantingViewModel = viewModel;

        BindingContext = viewModel;
        // The handler is attached before the picker is initialized, so any day selection that
        // initialization raises already reaches the view model.
        datePicker.DaySelected += DatePicker_DaySelected;
        datePicker.Initialize();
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
        // The picker is reset before the view model reloads, so the reload uses the refreshed date
        // state.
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
       // A new, empty sprout model goes through the same Edit path as existing rows.
       var model = new PlantingSproutViewModel() { };
        plantPlantingViewModel.Edit(model);
    }

    private void edit_clicked(object sender, EventArgs e)
    {
        // A row button takes its list item as its BindingContext; any other context becomes null
        // through the as cast.
        var model = ((Button)sender).BindingContext as PlantingSproutViewModel;
        plantPlantingViewModel.Edit(model);
    }

    private void delete_clicked(object sender, EventArgs e)
    {
        var model = ((Button)sender).BindingContext as PlantingSproutViewModel;
        plantPlantingViewModel.Delete(model);
    }
}
