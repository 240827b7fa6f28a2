// Stand-in for MAUI's Android host classes: MauiApplication builds the MAUI app and resolves its
// Application; MauiAppCompatActivity is the activity that shows it.
using Android.Runtime;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Hosting;

namespace Microsoft.Maui;

public abstract class MauiApplication : Android.App.Application, IPlatformApplication
{
    protected MauiApplication(IntPtr handle, JniHandleOwnership ownership) : base(handle, ownership)
    {
        Current = this;
        IPlatformApplication.Current = this;
    }

    public static MauiApplication Current { get; private set; } = null!;

    public IServiceProvider Services { get; protected set; } = null!;

    public IApplication Application { get; protected set; } = null!;

    protected abstract MauiApp CreateMauiApp();

    public override void OnCreate()
    {
        Services = CreateMauiApp().Services;
        Application = Services.GetRequiredService<IApplication>();
        base.OnCreate();
    }
}

public class MauiAppCompatActivity : Android.App.Activity
{
}
