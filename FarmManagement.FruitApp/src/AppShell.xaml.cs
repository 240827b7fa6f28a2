/*
 * Implements the shell that holds the signed-in user's home and work content. It fills its tabs
 * from the current user and access rights, then keeps background sync scheduled on navigation,
 * resume and stop. Each event is passed on to the current page when that page implements the
 * matching interface. App.SwitchPage calls ShellPageActivated before the shell becomes the
 * window's page, and the toolbar's sign-out confirms with the user, logs off and restarts the app.
 */
using FarmManagement.Extensions;
using FarmManagement.MauiShared;
using FarmManagement.FruitApp.Views;
using FarmManagement.Core;
using FarmManagement.Models.Core;
using FarmManagement.Business.Auth;
using FarmManagement.Views.Pages;
using FarmManagement.Views.Pages.Work;

namespace FarmManagement;

public partial class AppShell : Shell, IMauiResumableComponent, IShellPageActivated
{
    AuthenticationEngine authenticationEngine;
    readonly IBackgroundSyncScheduler backgroundSyncScheduler;
    readonly IPopupHandler popupHandler;
    readonly MainPage mainPage;

    /// <summary>
    /// Null whenever the current shell is not an AppShell, for example while the loading or login
    /// page is shown.
    /// </summary>
    public static AppShell? Instance => Shell.Current as AppShell;

    public AppShell(AuthenticationEngine authenticationEngine
        , IBackgroundSyncScheduler backgroundSyncScheduler
        , ApplicationViewState applicationViewState
        , IPopupHandler popupHandler
        , AccessControl pageSecurity
        , MainPage mainPage
        )
    {
        InitializeComponent();
        this.authenticationEngine = authenticationEngine;
        this.backgroundSyncScheduler = backgroundSyncScheduler;
        this.popupHandler = popupHandler;
        this.mainPage = mainPage;
        this.backgroundSyncScheduler.Completed += BackgroundSyncScheduler_Completed;
        // Tab templates are set only when a user is signed in; with no current user the tabs keep
        // whatever templates they already have.
        if (applicationViewState.CurrentUser != null)
        {
            // mainContent : Gyldig for alle brugere af Fruit-appen
            mainContent.ContentTemplate = new DataTemplate(() => mainPage);
            // The work tab gets MyWorkPage only when the user is both a field worker and handles
            // fruit.
            tabWorkOrder.ContentTemplate = tabWork.WithCondition<MyWorkPage>(pageSecurity.IsFieldWorker && pageSecurity.HandlesFruit);
        }

        // Background upload is registered here at construction and again after every navigation.
        DeviceDependency.RegisterBackgroundUpload();
    }

    private void BackgroundSyncScheduler_Completed(object? sender, EventArgs e)
    {
        // Any failure to refresh the stats is swallowed, so it never reaches the sync scheduler's
        // Completed event.
        try
        {
            mainPage.UpdateSyncStats();
        }
        catch (Exception)
        {
        }
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // Every time the shell appears, it navigates to the home route.
        GotoHome();
    }

    protected override async void OnNavigated(ShellNavigatedEventArgs args)
    {
        base.OnNavigated(args);
        DeviceDependency.RegisterBackgroundUpload();
        // Pop-to-root navigations skip the page's Navigated callback.
        if (args.Source != ShellNavigationSource.PopToRoot)
        {
            if (Shell.Current.CurrentPage is INavigatedComponent navigatedComponent)
            {
                // Task.Run followed by BeginInvokeOnMainThread queues Navigated to run on the UI
                // thread after OnNavigated has returned, not inside the navigation event.
                _ = Task.Run(() =>
                {
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        navigatedComponent.Navigated();
                    });
                });
            }
        }
        backgroundSyncScheduler.EnsureScheduled(false);
    }

    private async void ToolbarItem_Clicked(object sender, EventArgs e)
    {
        if (await popupHandler.Confirm(Core.Language.Strings.Confirm_Signout, Core.Language.Strings.Confirm_Signout_More))
        {
            // LogOff is awaited before the restart, so the app reinitializes only after the
            // session has ended.
            await authenticationEngine.LogOff();
            await AppCore.RestartApp();
        }
    }

    internal async void GotoHome()
    {
        // The "///" prefix makes this an absolute route, replacing the navigation stack with the
        // "home/page" route registered in AppBuilderExtensions.
        await Shell.Current.GoToAsync("///home/page");
    }

    /// <summary>
    /// Resume and stop both re-ensure the sync schedule before forwarding to the current page, if
    /// it is resumable.
    /// </summary>
    public async Task ApplicationResumed()
    {
        backgroundSyncScheduler.EnsureScheduled(false);
        if (Shell.Current.CurrentPage is IMauiResumableComponent resumableComponent)
        {
            await resumableComponent.ApplicationResumed();
        }
    }

    public async Task ApplicationStopped()
    {
        backgroundSyncScheduler.EnsureScheduled(false);
        if (Shell.Current.CurrentPage is IMauiResumableComponent resumableComponent)
        {
            await resumableComponent.ApplicationStopped();
        }
    }

    /// <summary>
    /// Called by App.SwitchPage before this shell is assigned as the window's page.
    /// </summary>
    public async Task ShellPageActivated()
    {
        // Ensure user session is applied
        await authenticationEngine.ApplyUserSession();
    }
}
