/*
 * Builds the MAUI app by chaining toolkit, popup, shared and plant-app registrations, and
 * registers fonts under short aliases. It then sets the app title, adds the common farm-management
 * services and plant-specific handlers, and builds the container. Every registration must come
 * before Build, because the container is fixed once built.
 */
using CommunityToolkit.Maui;
using CommunityToolkit.Maui.Markup;
using FarmManagement.Business;
using FarmManagement.Business.Synchronisation;
using FarmManagement.Core;
using FarmManagement.Dependencies;
using FarmManagement.MauiShared;
using FarmManagement.Plants.Views;
using FarmManagement.Plants.Views.Pages;
using Microsoft.Extensions.Logging;
using Mopups.Hosting;

namespace FarmManagement.Plants;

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
            .UsePlantApp()
            .ConfigureFonts(fonts =>
            {
                // The second argument is the alias that styles use in place of the file name.
                fonts.AddFont("Roboto-Regular.ttf", "RegularFont");
                fonts.AddFont("MaterialSymbolsOutlined-Bold.ttf", "materialbold");
                fonts.AddFont("MaterialSymbolsOutlined-Regular.ttf", "materialregular");
            });

        // Sets a static value that the shared code can read, independent of the container.
        ApplicationSettings.AppTitle = "Plants";

        builder.Services.UseFarmManagementServices();
        builder.Services.AddScoped<IPageChangeNotificationHandler, PageChangeNotificationHandler>();
        // Plugs the plant synchronisation logic into the shared synchronisation interface.
        builder.Services.AddScoped<IApplicationPartSynchronizationHandler, PlantSynchronizationHandler>();
        // Registered as its concrete type, so consumers request it by class rather than by
        // interface.
        builder.Services.AddScoped<PlantDataSynchronizationHandler>();




        var app = builder.Build();

        return app;
    }


}
