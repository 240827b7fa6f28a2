// Stands in for the phone: MAUI's platform side (UI thread, storage, dialogs, toasts, network) and
// the person holding it, who reads the screen as text and types commands, one per line.
using System.Diagnostics;
using System.Reflection;
using Android.Content;
using Android.Runtime;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Handlers;
using Mopups.Pages;
using Mopups.Services;

namespace FarmManagement.Device;

public sealed class Phone
{
    public const string FolderSetting = "FARMMANAGEMENT_DEVICE_DIR";
    public const string OfflineSetting = "FARMMANAGEMENT_DEVICE_OFFLINE";

    public UiThread Ui { get; } = new();
    public Network Network { get; } = new();
    public Screen Screen { get; }
    public Dialogs Dialogs { get; private set; }
    public Window Window { get; private set; }
    public bool Ended { get; private set; }

    readonly object printing = new();
    string lastSeen, lastPrinted;

    // app: the app's name, its sandbox folder under the device folder.
    public Phone(string app, Func<IReadOnlyList<Page>> popups, Func<Page, Task> closePopup)
    {
        var folder = Environment.GetEnvironmentVariable(FolderSetting) is { Length: > 0 } dir ? dir
            : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "FarmManagement.Device");
        var storage = new Storage(Path.Combine(folder, app));
        storage.Install();
        DispatcherProvider.SetCurrent(Ui);
        Network.SetOnline(Environment.GetEnvironmentVariable(OfflineSetting) is not ("1" or "true"));
        Screen = new Screen(popups, closePopup, page => Dialogs?.Attach(page));
        Console.WriteLine($"device: {app}, folder {storage.AppDataDirectory}, {(Network.Online ? "online" : "offline")}");
    }

    public static readonly Dictionary<string, string> Apps = new() { ["fruit"] = "FarmManagement.FruitApp", ["plants"] = "FarmManagement.PlantsApp" };

    // Starts the app as Android does (its MainApplication, then MainActivity.OnStart with the start
    // link as the intent's data) and opens its window. What the UI thread does not catch goes to the
    // app's handler; unhandled there, the app dies (crashed). Application.Quit ends it (ended).
    public static Phone Start(string app, string link, Action<Exception> crashed = null, Action ended = null)
    {
        var phone = new Phone(app, () => MopupService.Instance.PopupStack, popup => MopupService.Instance.RemovePageAsync((PopupPage)popup));
        phone.Ui.Unhandled = e =>
        {
            if (AndroidEnvironment.RaiseThrowable(e)) return;
            Console.WriteLine($"! the app crashed: {e}");
            (crashed ?? (_ => Environment.Exit(1)))(e);
        };
        // The apps are loaded by name, as the phone starts an installed package.
        var types = Assembly.Load(Apps[app]).GetTypes();
        var application = phone.Ui.Invoke(() =>
        {
            var application = (MauiApplication)Activator.CreateInstance(types.Single(t => t.IsSubclassOf(typeof(MauiApplication))),
                IntPtr.Zero, JniHandleOwnership.DoNotTransfer)!;
            application.OnCreate();
            var activity = (Android.App.Activity)Activator.CreateInstance(types.Single(t => t.IsSubclassOf(typeof(Android.App.Activity))))!;
            activity.Intent = new Intent { DataString = link };
            activity.PerformStart();
            return application;
        });
        MopupService.Instance.Pushed += phone.PopupsChanged;
        MopupService.Instance.Popped += phone.PopupsChanged;
        phone.Ui.Invoke(() => application.Application.Handler = new AppHandler(new MauiContext(application.Services), () =>
        {
            phone.Ended = true;
            Console.WriteLine("! the app ended (Application.Quit)");
            (ended ?? (() => Environment.Exit(0)))();
        }));
        phone.Open(application.Application, application.Services);
        return phone;
    }

    void PopupsChanged(object sender, EventArgs e) => Shown();

    // Stops showing this phone's popups (another phone starts in the same process).
    public void Close()
    {
        MopupService.Instance.Pushed -= PopupsChanged;
        MopupService.Instance.Popped -= PopupsChanged;
        Network.SetOnline(false);
    }

    // Opens the app's window as the platform does, which starts the app.
    public void Open(IApplication app, IServiceProvider services) => Ui.Invoke(() =>
    {
        Dialogs = new Dialogs(services);
        Window = (Window)app.CreateWindow(new ActivationState(new MauiContext(services)));
        Dialogs.Attach(Window);
        Screen.Window = Window;
        Window.PropertyChanged += (_, e) => { if (e.PropertyName == nameof(Window.Page)) PageShown(); };
        PageShown();
        ((IWindow)Window).Created();
        ((IWindow)Window).Activated();
        ((IWindow)Window).Resumed();
        return 0;
    });

    void PageShown()
    {
        if (Window.Page is Shell shell)
        {
            shell.Navigated -= ShellNavigated;
            shell.Navigated += ShellNavigated;
        }
        Shown();
    }

    void ShellNavigated(object sender, ShellNavigatedEventArgs e) => Shown();

    public int Run(TextReader input)
    {
        Settle();
        while (!Ended && input.ReadLine() is { } line)
        {
            line = line.Trim();
            var (command, rest) = Split(line);
            if (command == "quit") break;
            if (Dialogs.HasPending && command is not ("show" or "wait")) Ui.Invoke(() => Dialogs.Answer(line));
            else if (line.Length > 0 && !line.StartsWith('#'))
            {
                try { Report(Execute(command, rest)); }
                catch (Exception e) { Report((e.InnerException ?? e).Message); }
            }
            Settle();
        }
        return 0;
    }

    string Execute(string command, string rest)
    {
        var (id, value) = Split(rest);
        switch (command)
        {
            case "tap": return Ui.Invoke(() => Screen.Tap(Unquote(rest)));
            case "type": return Ui.Invoke(() => Screen.Type(id, value));
            case "pick": return Ui.Invoke(() => Screen.Pick(id, value));
            case "check": return Ui.Invoke(() => Screen.Check(Unquote(rest)));
            case "date": return Ui.Invoke(() => Screen.Date(id, value));
            case "time": return Ui.Invoke(() => Screen.Time(id, value));
            case "back": return Await(Ui.Invoke(Screen.Back));
            case "go": Await(Ui.Invoke(() => Shell.Current.GoToAsync(rest))); return null;
            case "show": Show(); return null;
            case "resume": Ui.Invoke(() => { ((IWindow)Window).Resumed(); return 0; }); return null;
            case "stop": Ui.Invoke(() => { ((IWindow)Window).Stopped(); return 0; }); return null;
            case "online" or "offline": Network.SetOnline(command == "online"); return $"the phone is {command}";
            case "crash": Ui.Dispatch(() => throw new InvalidOperationException("crash typed on the device")); return null;
            case "wait": return Wait(rest);
            default:
                return "commands (<id> also a text or a type, with #n for the n-th): tap <id>, type <id> <text>, pick <id> <item>, check <id>, " +
                       "date <id> <yyyy-mm-dd>, time <id> <hh:mm>, back, go <route>, show, wait <text>, resume, stop, online, offline, crash, quit";
        }
    }

    // Waits (up to 30 s) until the screen shows the text.
    string Wait(string what)
    {
        var clock = Stopwatch.StartNew();
        while (clock.Elapsed < TimeSpan.FromSeconds(30))
        {
            if (Refresh().Contains(what, StringComparison.OrdinalIgnoreCase) || Dialogs.PendingText?.Contains(what, StringComparison.OrdinalIgnoreCase) == true)
                return null;
            Thread.Sleep(100);
        }
        return $"\"{what}\" not shown after 30 s";
    }

    T Await<T>(Task<T> task) => task.Wait(TimeSpan.FromSeconds(30)) ? task.Result : throw new TimeoutException("no answer in 30 s");
    void Await(Task task) { if (!task.Wait(TimeSpan.FromSeconds(30))) throw new TimeoutException("no answer in 30 s"); }

    static void Report(string message) { if (message != null) Console.WriteLine("? " + message); }

    public void Show()
    {
        var now = Ui.Invoke(Screen.Render);
        lock (printing) Console.Write(lastPrinted = lastSeen = now);
        if (Dialogs.PendingText is { } dialog) Console.WriteLine(dialog);
    }

    // Renders the screen; prints it when it changed and held still since the last look.
    string Refresh()
    {
        var now = Ui.Invoke(Screen.Render);
        lock (printing)
        {
            if (now == lastSeen) Print(now);
            return lastSeen = now;
        }
    }

    // Prints a page or popup as soon as it is shown, however briefly it stays.
    public void Shown() => Ui.Dispatch(() =>
    {
        var now = Screen.Render();
        lock (printing) Print(lastSeen = now);
    });

    // In full when another page or popup is shown, else only the lines that changed ("~").
    void Print(string now)
    {
        if (now == lastPrinted) return;
        var (lines, last) = (now.Split('\n'), lastPrinted?.Split('\n') ?? []);
        if (!lines.Where(l => l.StartsWith("==")).SequenceEqual(last.Where(l => l.StartsWith("==")))) Console.Write(now);
        else
        {
            var changed = lines.Except(last).Select(l => "~ " + l.Trim()).ToList();
            foreach (var l in changed.Count > 0 ? changed : last.Except(lines).Select(l => "~ gone: " + l.Trim())) Console.WriteLine(l);
        }
        lastPrinted = now;
    }

    // Waits until the UI thread is idle and the screen held still (at most 15 s), printing it.
    void Settle()
    {
        var clock = Stopwatch.StartNew();
        do Thread.Sleep(150);
        while (!(Ui.IsIdle && Refresh() == lastPrinted && clock.ElapsedMilliseconds > 400) && clock.Elapsed < TimeSpan.FromSeconds(15));
    }

    // Watches the screen between commands, so what the app shows by itself is printed too.
    public void Watch() => new Thread(() => { while (true) { Thread.Sleep(250); Refresh(); } }) { IsBackground = true }.Start();

    // MAUI's platform side of the application: its Terminate command (Application.Quit) ends the app, as Android finishes its activities.
    sealed class AppHandler : ElementHandler<IApplication, object>
    {
        public AppHandler(IMauiContext context, Action ended)
            : base(new PropertyMapper<IApplication, AppHandler>(), new CommandMapper<IApplication, AppHandler> { ["Terminate"] = (_, _, _) => ended() }) =>
            SetMauiContext(context);

        protected override object CreatePlatformElement() => new();
    }

    static (string first, string rest) Split(string s)
    {
        s = s.Trim();
        if (s.StartsWith('"') && s.IndexOf('"', 1) is var end and > 0) return (s[1..end], s[(end + 1)..].Trim());
        var space = s.IndexOf(' ');
        return space < 0 ? (s, "") : (s[..space], s[(space + 1)..].Trim());
    }

    static string Unquote(string s) => s.Length > 1 && s[0] == '"' && s[^1] == '"' ? s[1..^1] : s;
}
