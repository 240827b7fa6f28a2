/*
 * Builds a nested tree of plant sources and forwards button requests up it. On load, each control
 * reads its view model, clears its child container and adds one nested control per child, each
 * resolved from the app container. A click raises a settings or stock event carrying the clicked
 * item's view model. Each parent re-raises its children's events as its own, so handlers on the
 * top control receive requests from any depth.
 */
using FarmManagement.Core;
using FarmManagement.PlantsApp.ViewModels;
using FarmManagement.Plants.Views.Pages.Support;
using FarmManagement.MauiShared;

namespace FarmManagement.Plants.Views.Pages.Support;

public partial class PlantSourceControl : ContentView
{
    private PlantSourceViewModel plantBindingContext;
    private readonly IPopupHandler popupHandler;

    public event EventHandler<PlantSourceViewModel> OpenSettingsRequested;
    public event EventHandler<PlantSourceViewModel> OpenStockRequested;

    public PlantSourceControl()
    {
        InitializeComponent();

        popupHandler = MauiShared.AppCore.Get<IPopupHandler>();

        Loaded += PlantSourceControl_Loaded;
    }

    private void PlantSourceControl_Loaded(object sender, EventArgs e)
    {
        InitializeTree();
    }

    public void InitializeTree()
    {
        // A binding context of another type gives null here, which leaves the container empty
        // after clearing.
        plantBindingContext = BindingContext as PlantSourceViewModel;
        // Clearing first makes a repeat call rebuild the children instead of appending duplicates.
        childrenContainer.Children.Clear();

        if (plantBindingContext != null && plantBindingContext.HasChildren.Value == true)
        {
            foreach (PlantSourceViewModel plant in plantBindingContext.Children)
            {
                var p = MauiShared.AppCore.Get<PlantSourceControl>();
                p.OpenSettingsRequested += On_OpenSettingsRequested;
                p.OpenStockRequested += On_OpenStockRequested;
                p.BindingContext = plant;

                // Each nested control builds its own children when it loads, which is what makes
                // the tree recursive.
                childrenContainer.Children.Add(p);
            }
        }
    }

    private void On_OpenStockRequested(object sender, PlantSourceViewModel context)
    {
        OpenStockRequested?.Invoke(this, context);
    }

    private void On_OpenSettingsRequested(object sender, PlantSourceViewModel context)
    {
        OpenSettingsRequested?.Invoke(this, context);
    }
    private void Stock_Details_Clicked(object sender, EventArgs e)
    {
        // The cast expects the button to inherit this item's view model as its binding context.
        PlantSourceViewModel context = (PlantSourceViewModel)((Button)sender).BindingContext;
        On_OpenStockRequested(sender, context);
    }

    private void Settings_Clicked(object sender, EventArgs e)
    {
        PlantSourceViewModel context = (PlantSourceViewModel)((Button)sender).BindingContext;
        On_OpenSettingsRequested(sender, context);
    }
}
