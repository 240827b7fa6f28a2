/*
 * Builds the MauiApp with App as its application class. It chains in the community toolkit, popup
 * hosting, shared MAUI registrations and styles, the Fruit pages, and fonts. It then sets the app
 * title and adds the shared farm services plus Fruit-specific page-change and synchronization
 * handlers before building, and MainApplication.CreateMauiApp calls it on Android.
 */
using FarmManagement.Extensions;
using FarmManagement.MauiShared;
using FarmManagement.Dependencies;
using FarmManagement.Core;
using CommunityToolkit.Maui;
using CommunityToolkit.Maui.Markup;
using CommunityToolkit.Maui.Core;
using Mopups.Hosting;
using Microsoft.Extensions.DependencyInjection;
using FarmManagement.Business.Data;
using FarmManagement.Business;
using FarmManagement.Business.Synchronisation;
using FarmManagement.FruitApp;

namespace FarmManagement;

public static class MauiProgram
{
    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder()
            .UseMauiApp<App>()
            .UseMauiCommunityToolkit()
            .UseMauiCommunityToolkitMarkup()
            .ConfigureMopups()
            .UseWindowsAutomationTreeFix()
            .UseMauiShared()
            .UseMauiSharedStyles()
            .UseFruitApp()
            .ConfigureFonts(fonts =>
            {
                // The second argument is the alias that styles and XAML use as FontFamily.
                fonts.AddFont("roboto.ttf", "RegularFont");
                fonts.AddFont("materialsymbols-bold.ttf", "materialregular");
                fonts.AddFont("materialsymbols-regular.ttf", "materialbold");
            });

        // Set app title specific to the Fruit version
        ApplicationSettings.AppTitle = "Fruits";
        builder.Services.UseFarmManagementServices();
        builder.Services.AddScoped<IPageChangeNotificationHandler, FarmManagement.FruitApp.PageChangeNotificationHandler>();
        // FruitSynchronizationHandler is resolved through its interface, while
        // FruitDataSynchronizationHandler is registered under its own type, so it is injected by
        // concrete class.
        builder.Services.AddScoped<IApplicationPartSynchronizationHandler, FruitSynchronizationHandler>();
        builder.Services.AddScoped<FruitDataSynchronizationHandler>();

        return builder.Build();
    }

    private static void CurrentDomain_UnhandledException(object? sender, UnhandledExceptionEventArgs e)
    {
    }
}
