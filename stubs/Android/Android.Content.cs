// Stand-in for Android.Content (Context, Intent) and Android.Content.PM (activity manifest values).
using Android.App;

namespace Android.Content
{
    public abstract class Context
    {
        public void StartService(Intent service) => Service.Start(service);

        public void StartForegroundService(Intent service) => Service.Start(service);

        public bool StopService(Intent service) =>
            Service.Stop(service.ComponentType ?? throw new ArgumentException("The intent names no service.", nameof(service)));
    }

    public class Intent
    {
        public const string ActionSend = "android.intent.action.SEND";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";

        public Intent() { }

        public Intent(Context packageContext, Type type) => ComponentType = type;

        // The class the intent is addressed to (a service or activity).
        public Type? ComponentType { get; }

        // The intent's data URI as text, e.g. a start link's "dbname=x&disableSync=1".
        public string? DataString { get; set; }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80, ScreenLayout = 0x100, UiMode = 0x200, ScreenSize = 0x400,
        SmallestScreenSize = 0x800, Density = 0x1000,
    }

    public enum LaunchMode { Multiple, SingleTop, SingleTask, SingleInstance }
}
