/*
 * Sets up the application object: the constructor hands the service provider to AppCore and
 * applies theme, colors and version info, and each new window starts on the loading page with its
 * lifecycle events forwarded to AppCore. OnStart launches AppCore.HandleInit without awaiting it.
 * RestartApp resets AppCore, cleans up, puts the loading page back and runs HandleInit again.
 * SwitchPage and GetMainPage run their work on the dispatcher and report back through a
 * TaskCompletionSource, so callers can await UI-thread results from any thread.
 */
using System.Threading.Tasks;
using FarmManagement.Business.Data;
using FarmManagement.Core;
using FarmManagement.FruitApp.ViewModels;
using FarmManagement.MauiShared;
using FarmManagement.MauiShared.Pages;
using Microsoft.Extensions.DependencyInjection;

namespace FarmManagement;

[System.Diagnostics.CodeAnalysis.SuppressMessage("Performance", "CA1822:Mark members as static", Justification = "<Afventende>")]
public partial class App : Application, IFarmManagementApp
{
    /// <summary>
    /// Explicit interface implementation that maps IFarmManagementApp.MainPage directly onto the
    /// base MainPage property.
    /// </summary>
    Page IFarmManagementApp.MainPage { get => base.MainPage; set => base.MainPage = value; }

    public App(IServiceProvider provider)
    {
        InitializeComponent();
        // Init receives the provider before the AppCore.Get call two lines below resolves
        // IResourceColors through AppCore.
        AppCore.Init(this, provider);
        this.UseTheme();
        ViewColors.resolver = AppCore.Get<IResourceColors>();
        VersionNumberHelper.VersionAssembly = System.Reflection.Assembly.GetExecutingAssembly();
    }

    protected override Window CreateWindow(IActivationState activationState)
    {
        var window = new Window();

        // Resume and stop handling is delegated to AppCore rather than handled by the window
        // itself.
        window.Resumed += (s, e) => { AppCore.Window_Resumed(); };
        window.Stopped += (s, e) => { AppCore.Window_Stopped(); };

        // Every window opens on the loading page; the shell or other pages replace it later
        // through SwitchPage.
        window.Page = AppCore.Get<LoadingPage>();
        return window;
    }

    private void LoginPage_OnLoginSuccess(object? sender, EventArgs e)
    {
        RestartApp();
    }

    protected override void OnStart()
    {
        base.OnStart();

        _ = AppCore.HandleInit();
    }

    public Task RestartApp()
    {
        // The returned task completes only after the loading page is shown and HandleInit has
        // ended, whatever their outcome, because neither ContinueWith checks the antecedent task's
        // status.
        var resultSource = new TaskCompletionSource();
        AppCore.Reset();
        try
        {
            CleanUp();
            var loadingPage = AppCore.Get<LoadingPage>();
            SwitchPage(loadingPage).ContinueWith(itask =>
            {
                _ = AppCore.HandleInit().ContinueWith(t =>
                {
                    resultSource.SetResult();
                });
            });
        }
        catch
        {
            // Completing here means a caller awaiting the restart is released even when cleanup or
            // resolving the loading page throws.
            resultSource.SetResult();
        }
        return resultSource.Task;
    }

    public Task SwitchPage(Page page)
    {
        var resultSource = new TaskCompletionSource();

        Dispatcher.Dispatch(async () =>
        {
            try
            {
                // Activation runs before the page is assigned; for AppShell, this is where the
                // user session is applied.
                if (page is IShellPageActivated res)
                {
                    await res.ShellPageActivated();
                }
                // Only the first window's page is replaced.
                Windows[0].Page = page;
                resultSource.SetResult();
            }
            catch (Exception e)
            {
                resultSource.SetException(e);
            }
        });
        return resultSource.Task;
    }

    private void SetupPage_OnSetupSuccess(object? sender, EventArgs e)
    {
        _ = RestartApp();
    }

    public async Task<Page> GetMainPage()
    {
        var resultSource = new TaskCompletionSource<Page>();

        // AppShell is resolved on the dispatcher thread because its constructor calls
        // InitializeComponent and builds UI.
        Dispatcher.Dispatch(() =>
        {
            var shell = AppCore.Get<AppShell>();
            resultSource.SetResult(shell);
        });
        return await resultSource.Task;
    }

    public void DoCleanup()
    {
        CleanUp();
    }
}
