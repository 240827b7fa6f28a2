// Stand-in for Android.App: the application (its context), activities, services and their attributes.
using Android.Content;
using Android.Content.PM;
using Android.Runtime;

namespace Android.App;

public class Application : Context
{
    static Context? context;

    public Application() => context ??= this;

    protected Application(IntPtr javaReference, JniHandleOwnership transfer) : this() { }

    // The application context; a plain one when no application class was started.
    public static Context Context => context ??= new Application();

    public virtual void OnCreate() { }
}

public class Activity : Context
{
    // The intent that started the activity; the device program sets it (e.g. a start link in DataString).
    public Intent? Intent { get; set; }

    protected virtual void OnStart() { }

    // Called by the host when the activity becomes visible.
    public void PerformStart() => OnStart();
}

public enum StartCommandResult { Sticky = 1, NotSticky = 2, RedeliverIntent = 3 }

[Flags]
public enum StartCommandFlags { Redelivery = 1, Retry = 2 }

public abstract class Service : Context
{
    static readonly Dictionary<Type, Service> running = new();
    int lastStartId;

    public static IReadOnlyCollection<Service> Running { get { lock (running) return running.Values.ToList(); } }

    public virtual void OnCreate() { }

    public virtual StartCommandResult OnStartCommand(Intent? intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;

    public virtual void OnDestroy() { }

    public void StopSelf() => Stop(GetType());

    // One instance per service class: created on its first start, destroyed when stopped.
    internal static void Start(Intent intent)
    {
        var type = intent.ComponentType ?? throw new ArgumentException("The intent names no service.", nameof(intent));
        Service? service;
        bool created = false;
        lock (running)
        {
            if (!running.TryGetValue(type, out service))
            {
                running[type] = service = (Service)Activator.CreateInstance(type)!;
                created = true;
            }
        }
        if (created) service.OnCreate();
        service.OnStartCommand(intent, 0, Interlocked.Increment(ref service.lastStartId));
    }

    internal static bool Stop(Type type)
    {
        Service? service;
        lock (running)
            if (!running.Remove(type, out service)) return false;
        service.OnDestroy();
        return true;
    }
}

[AttributeUsage(AttributeTargets.Class)]
public sealed class ApplicationAttribute : Attribute { }

[AttributeUsage(AttributeTargets.Class)]
public sealed class ServiceAttribute : Attribute { }

[AttributeUsage(AttributeTargets.Class)]
public sealed class ActivityAttribute : Attribute
{
    public string? Name { get; set; }
    public string? Theme { get; set; }
    public bool MainLauncher { get; set; }
    public LaunchMode LaunchMode { get; set; }
    public ConfigChanges ConfigurationChanges { get; set; }
}

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public sealed class IntentFilterAttribute(string[] actions) : Attribute
{
    public string[] Actions { get; } = actions;
    public string[]? Categories { get; set; }
    public string? DataMimeType { get; set; }
}
