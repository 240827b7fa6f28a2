/*
 * Shell for the plant app. It receives page instances from the container, stores them by type and
 * installs the content templates. The planting and stock selection pages are gated by
 * access-control flags. A toolbar sign-out asks for confirmation, logs off and restarts the app.
 * After navigation it notifies the current page if it implements INavigatedComponent, and it
 * always makes sure background sync is scheduled.
 */
using FarmManagement.Business.Auth;
using FarmManagement.Business.Synchronisation;
using FarmManagement.Core;
using FarmManagement.Core.Language;
using FarmManagement.Extensions;
using FarmManagement.MauiShared;
using FarmManagement.Plants.Views.Pages;

namespace FarmManagement.Plants.Views;

public partial class AppShell : Shell
{
    readonly AuthenticationEngine authenticationEngine;
    private readonly IBackgroundSyncScheduler backgroundSyncScheduler;
    private readonly IPopupHandler popupHandler;
    /// <summary>
    /// Maps each page type to the single instance injected into the constructor; Add throws if the
    /// same type is added twice.
    /// </summary>
    private Dictionary<Type, ContentPage> switchablePages = [];

    public AppShell(AuthenticationEngine authenticationEngine, IBackgroundSyncScheduler backgroundSyncScheduler, IPopupHandler popupHandler, PlantPlanting plantPlanting, PlantStockSelectionPage plantStockSelection, ShippingPage shippingPage, AccessControl pageSecurity, MainPage mainPage)
    {
        InitializeComponent();
        this.authenticationEngine = authenticationEngine;
        this.backgroundSyncScheduler = backgroundSyncScheduler;
        this.popupHandler = popupHandler;

        switchablePages.Add(typeof(MainPage), mainPage);
        switchablePages.Add(typeof(PlantPlanting), plantPlanting);
        switchablePages.Add(typeof(PlantStockSelectionPage), plantStockSelection);
        switchablePages.Add(typeof(ShippingPage), shippingPage);

        // The template returns the same instance every time, so the main page keeps its state
        // across navigations.
        mainContent.ContentTemplate = new(() => mainPage);
        // Both access flags are read once, at construction; later changes to them are not seen by
        // this template.
        plantPlantingPage.ContentTemplate = plantPlantingPage.WithCondition<PlantPlanting>(pageSecurity.HandlesPlants && pageSecurity.IsFieldWorker);
        plantselectionPage.ContentTemplate = plantselectionPage.WithCondition<PlantStockSelectionPage>(pageSecurity.HandlesPlants && pageSecurity.IsFieldWorker);
    }

    private async void ToolbarItem_Clicked(object sender, EventArgs e)
    {
        // Nothing happens unless the user confirms.
        if (await popupHandler.Confirm(Strings.Confirm_Signout, Strings.Confirm_Signout_More))
        {
            // Log-off is awaited before the restart so the session has ended by the time the app
            // starts again.
            await authenticationEngine.LogOff();
            await AppCore.RestartApp();
        }
    }


    protected async override void OnNavigated(ShellNavigatedEventArgs args)
    {
        base.OnNavigated(args);
        // Removal navigations skip the page notification.
        if (args.Source != ShellNavigationSource.Remove)
        {
            if (Shell.Current.CurrentPage is INavigatedComponent navigatedComponent)
            {
                // Navigated is posted back to the UI thread rather than called inline, so it runs
                // after this override has returned.
                _ = Task.Run(() =>
                {
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        navigatedComponent.Navigated();
                    });
                });
            }

        }
        // Runs after every navigation, removals included.
        backgroundSyncScheduler.EnsureScheduled(true);
    }

}
