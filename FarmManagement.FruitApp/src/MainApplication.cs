using System;
using Android.App;
using Android.OS;
using Android.Runtime;
using FarmManagement.Business.Data;
using FarmManagement.MauiShared;

namespace FarmManagement;

[Application]
public class MainApplication : MauiApplication
{
    public MainApplication(IntPtr handle, JniHandleOwnership ownership)
        : base(handle, ownership)
    {
        // Hooked in the constructor so exceptions during MAUI startup are also caught.
        AndroidEnvironment.UnhandledExceptionRaiser += AndroidEnvironment_UnhandledExceptionRaiser;
    }

    protected override MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();

    private static void AndroidEnvironment_UnhandledExceptionRaiser(object? sender, RaiseThrowableEventArgs e)
    {
        // Before AppCore.Init there is no scope to log through, and before the shell exists (loading,
        // setup, login) there is no shell page to show the alert on.
        if (AppCore.Instance != null)
        {
            var handler = AppCore.Get<ErrorLogHandler>();
            handler.Log(e.Exception);
        }
        _ = Shell.Current?.CurrentPage?.DisplayAlert(e.Exception.Message, $"error has been logged", "ok");
        // Marking it handled keeps the process running after the error is logged and shown.
        e.Handled = true;
    }
}
