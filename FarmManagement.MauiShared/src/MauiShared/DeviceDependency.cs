/*
 * Registers the Android implementations of file sharing, background sync scheduling, updating and
 * application control, and starts the upload service as an Android service.
 */
using Android.App;
using Android.Content;
using Android.OS;
using FarmManagement.MauiShared.DeviceSpecific;
using FarmManagement.MauiShared.DeviceSpecific.Android;
using FarmManagement.Business.Interfaces;
using FarmManagement.Core;
using FarmManagement.MauiShared.UploadForegroundService;
using FarmManagement.Platforms.Android.Background;
using Microsoft.Extensions.DependencyInjection;

namespace FarmManagement.MauiShared
{
    public static class DeviceDependency
    {
        public static IServiceCollection RegisterServices(IServiceCollection services)
        {
            services.AddScoped<IFileShare, DefaultFileShare>();
            // Registered as scoped, so each AppCore scope created by Reset gets its own scheduler
            // and timer.
            services.AddScoped<IBackgroundSyncScheduler, AndroidFallbackBackgroundSyncScheduler>();   
            services.AddScoped<IUpdateHandler, AndroidUpdater>();
            services.AddScoped<IApplicationControl, ApplicationControl>();

            return services;
        }

        public static void RegisterBackgroundUpload() 
        {
            var intent = new Intent(Android.App.Application.Context, typeof(AndroidUploadService));

            // From Android 8.0 (API 26), a service started while the app may be in the background
            // must use StartForegroundService. The service then has to call StartForeground within
            // a few seconds, or the system stops it.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                Android.App.Application.Context.StartForegroundService(intent);
            }
            else
            {
                Android.App.Application.Context.StartService(intent);
            }
        }
    }
}
