/*
 * Extension methods on MauiAppBuilder that wire the shared MAUI layer into the app. UseMauiShared
 * registers services, pages, popups and the Android device services. UseMauiSharedStyles adds the
 * style dictionaries that UseTheme later resolves through AppCore, and ForceMarkupComponents
 * registers a converter. The styles are singletons, so reapplying a theme reuses the same
 * dictionary instances.
 */
using CommunityToolkit.Maui;
using FarmManagement.MauiShared.DeviceSpecific;
using FarmManagement.MauiShared.Resources.Styles;
using FarmManagement.Core;
using FarmManagement.MauiShared.Popups;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Hosting;
using FarmManagement.Business.Interfaces;
using FarmManagement.MauiExtensions;
using FarmManagement.MauiShared.Extensions;
using FarmManagement.MauiShared.Pages;
using FarmManagement.Extensions;
using CommunityToolkit.Maui.Converters;

namespace FarmManagement.MauiShared
{
    public static class MauiSharedHostBuilderExtensions
    {
        public static MauiAppBuilder UseMauiShared(this MauiAppBuilder builder)
        {
            // Shared registrations run before the device ones. With Microsoft's container, a later
            // registration for the same interface wins when a single instance is resolved.
            Register(builder.Services);

            DeviceDependency.RegisterServices(builder.Services);

            return builder;
        }

        public static MauiAppBuilder ForceMarkupComponents(this MauiAppBuilder builder)
        {
            builder.Services.AddTransient<InvertedBoolConverter>();

            return builder;
        }

        public static MauiAppBuilder UseMauiSharedStyles(this MauiAppBuilder builder)
        {
            // Must run before UseTheme, since UseTheme resolves these four types through
            // AppCore.Get.
            builder.Services.AddSingleton<MauiSharedStyles>();

            builder.Services.AddSingleton<GreenStyle>();

            builder.Services.AddSingleton<BlueStyle>();

            builder.Services.AddSingleton<BaseColors>();

            return builder;
        }

        static void Register(IServiceCollection services)
        {
            services.AddScoped<IAppPreferences, AppPreferences>();

            services.AddScoped<INotificationCenter, NotificationCenter>();

            services.AddScoped<INetworkState, NetworkState>();

            services.AddScoped<ISafeDispatcher, SafeDispatcher>();

            // A singleton, because MauiColors keeps no fields and only reads Application.Current.
            services.AddSingleton<IResourceColors, MauiColors>();

            services.AddScoped<IPopupHandler, PopupHandler>();

            services.AddScoped<IDevicePreferenceHandler, DevicePreferenceHandler>();

            // pages

            services.RegisterPage<NoAccessPage>();

            // The loading, setup and login pages that AppCore resolves during startup are scoped
            // and registered without routes.
            services.RegisterPage<LoadingPage>();

            services.RegisterPage<SetupPage, SetupPageViewModel>();

            services.RegisterPage<LoginPage, LoginPageViewModel>();

            // popups

            services.RegisterPopup<KeyboardPopup>();

            services.RegisterPopup<NotifyPopup, NotifyPopupViewModel>();

            services.RegisterPopup<QuestionPopup, QuestionPopupViewModel>();
        }
    }
}
