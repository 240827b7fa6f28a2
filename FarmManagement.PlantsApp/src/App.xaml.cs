/*
 * Hosts the MAUI application: it hands the service provider to AppCore, starts each window on a
 * loading page, and exposes page switching, main page lookup and restart through the
 * IFarmManagementApp members. Page work is dispatched to the UI thread and signalled through
 * TaskCompletionSource tasks that finish once the dispatched work has run.
 */
using FarmManagement.MauiShared;
using FarmManagement.Plants.Views;
using Microsoft.Maui.Controls;
using System.Reflection;

namespace FarmManagement.Plants;

public partial class App : Application, IFarmManagementApp
{
    public App(IServiceProvider provider)
    {
        InitializeComponent();
        AppCore.Init(this, provider);
        MauiApplicationExtensions.UseTheme(this, ColorTheme.green);
        // Fetched through AppCore only after AppCore.Init has been given this app and the
        // provider.
        FruitApp.ViewModels.ViewColors.resolver = AppCore.Get<FarmManagement.Core.IResourceColors>();
        Core.VersionNumberHelper.VersionAssembly = Assembly.GetExecutingAssembly();
    }
    protected override Window CreateWindow(IActivationState? activationState)
    {
        var loading = AppCore.Get<MauiShared.Pages.LoadingPage>();
        var win = new Window();
        win.Resumed += (s, e) => AppCore.Window_Resumed();
        win.Stopped += (s, e) => AppCore.Window_Stopped();
        win.Page = loading;
        return win;
    }
    protected override void OnStart()
    {
        base.OnStart();
        // Initialization is started here without awaiting its task.
        AppCore.HandleInit();
    }
    public void DoCleanup()
    {
        CleanUp();
    }
    public Task SwitchPage(Page page)
    {
        TaskCompletionSource resultSource = new();
        var task = resultSource.Task;
        // The returned task completes only after this action has set the page of the first window,
        // or skipped it when no application is current.
        Dispatcher.Dispatch(() =>
        {
            // Check that the window exists
            if (Application.Current != null)
                Application.Current.Windows[0].Page = page;
            resultSource.SetResult();
        });
        return task;
    }

    public async Task<Page> GetMainPage()
    {
        TaskCompletionSource<Page> resultSource = new();
        var task = resultSource.Task;
        Dispatcher.Dispatch(() =>
        {
            var shell = AppCore.Get<AppShell>();
            resultSource.SetResult(shell);
        });
        return await task;
    }

    public Task RestartApp()
    {
        TaskCompletionSource resultSource = new();
        var task = resultSource.Task;
        AppCore.Reset();

        try
        {
            CleanUp();
            var loading = AppCore.Get<MauiShared.Pages.LoadingPage>();

            // Initialization runs after the loading page is shown, and the restart task completes
            // once it ends; ContinueWith runs whether or not the earlier task failed.
            SwitchPage(loading).ContinueWith(t => AppCore.HandleInit().ContinueWith(b =>
            {
                resultSource.SetResult();
            }));
        }
        catch
        {
            // A synchronous failure during cleanup or page lookup still completes the restart
            // task.
            resultSource.SetResult();
        }

        return task;
    }

    Page IFarmManagementApp.MainPage
    {
        get => base.MainPage;
        set => base.MainPage = value;
    }
}
