/*
 * Declares contracts for the app object (page swap, cleanup, restart), resume and stop hooks,
 * shell tab activation and navigation callbacks.
 */
namespace FarmManagement.MauiShared
{
    /// <summary>The app as AppCore drives it: swaps the window's page and restarts.</summary>
    public interface IFarmManagementApp
    {
        Page MainPage { get; set; }

        void DoCleanup();

        Task<Page> GetMainPage();

        Task RestartApp();

        Task SwitchPage(Page page);
    }

    public interface IMauiResumableComponent
    {
        Task ApplicationResumed();

        Task ApplicationStopped();
    }

    public interface IShellPageActivated
    {
        Task ShellPageActivated();
    }
}

namespace FarmManagement.Extensions
{
    public interface INavigatedComponent
    {
        Task Navigated();
    }
}
