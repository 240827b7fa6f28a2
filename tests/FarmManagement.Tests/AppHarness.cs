using System.Reflection;
using System.Text.RegularExpressions;
using Android.Runtime;
using FarmManagement.Core;
using FarmManagement.Device;
using FarmManagement.MauiShared;
using FarmManagement.MauiShared.Pages;
using Microsoft.Maui.Controls;
using Mopups.Services;

namespace FarmManagement.Tests;

/// <summary>
/// The Fruit or Plants app started in-process as the device program starts it, on a temporary phone
/// folder inside a temporary cloud folder with the seed. App tests share process-wide statics: collection "Cloud".
/// </summary>
public sealed class AppHarness : IDisposable
{
    public readonly Cloud Cloud = new();
    public readonly List<Exception> Crashes = [];
    private readonly StringWriter printed = new();
    private readonly TextWriter output, console = Console.Out;
    private int seen;

    public Phone Phone { get; private set; } = null!;

    public AppHarness(string app, string? link = null)
    {
        Environment.SetEnvironmentVariable(Phone.FolderSetting, Path.Combine(Cloud.Folder, "phone"));
        Console.SetOut(output = TextWriter.Synchronized(printed));
        Start(app, link);
    }

    /// <summary>Starts the app (again, on the same folders: quit first), as a new process on the phone would.</summary>
    public AppHarness Start(string app, string? link = null)
    {
        Quit();
        EnvironmentSettings.DbName = null;
        EnvironmentSettings.DisableUploadSync = false;
        typeof(Routing).GetMethod("Clear", BindingFlags.Static | BindingFlags.NonPublic)!.Invoke(null, null);
        ForgetUpdateCheck();
        Phone = Phone.Start(app, link, Crashes.Add, () => { });
        return this;
    }

    /// <summary>InitializationEngine checks for an update once a process; a new process starts without that check.</summary>
    public static void ForgetUpdateCheck() =>
        typeof(Business.InitializationEngine).GetField("HasCheckedForUpdate", BindingFlags.Static | BindingFlags.NonPublic)!.SetValue(null, false);

    /// <summary>Runs typed commands, one a line as on the device program's input; returns what the phone printed since the last run (or the start). Fails when a wait ran out.</summary>
    public string Run(params string[] commands)
    {
        Phone.Run(new StringReader(string.Join("\n", commands)));
        string text;
        lock (output)
        {
            var all = printed.GetStringBuilder();
            text = all.ToString(seen, all.Length - seen);
            seen = all.Length;
        }
        var waited = Regex.Match(text, "^\\? (\".*\" not shown after 30 s)$", RegexOptions.Multiline);
        Assert.False(waited.Success, $"{waited.Groups[1].Value}; the phone printed:\n{text}");
        return text;
    }

    /// <summary>The screen as text now.</summary>
    public string Screen => Phone.Ui.Invoke(Phone.Screen.Render);

    /// <summary>A service from the app's current scope, as its pages get them.</summary>
    public T Get<T>() => Phone.Ui.Invoke(AppCore.Get<T>);

    /// <summary>Setup with the seeded company, then login (from a fresh start).</summary>
    public string SignIn(string user = "admin@demofarm.example", string password = "admin1234") => Run(
        "wait Setup_Button", "type Setup_CompanyId demofarm", "type Setup_CompanyToken demofarm-token", "tap Setup_Button",
        "wait Login_Button", $"type Login_UserName {user}", $"type Login_Password {password}", "tap Login_Button", "wait signoutButton");

    /// <summary>Whether a sync holds the app's synchronization engine (the home page's, Sync now, the timed one).</summary>
    public bool Syncing => (bool)typeof(Business.SynchronizationEngine).GetMethod("IsBusy", BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(Get<Business.SynchronizationEngine>(), null)!;

    /// <summary>The app's start (or restart), a sync and its UI thread's work have ended, or it waits on a dialog that no one will answer.</summary>
    private bool Quiet() => Phone.Dialogs.HasPending || Phone.Ui.IsIdle && !Phone.Ui.Invoke(() => Phone.Window.Page is LoadingPage) && !Syncing;

    private void Quit()
    {
        if (Phone == null) return;
        // A new process does not meet the old one's work: the app's statics (AppCore.Instance, Application.Current, the popup stack)
        // would hand what is still under way to the next app, so it ends first (at most 30 s). One waiting on a dialog dies with the process.
        for (var i = 0; i < 300 && !Quiet(); i++) Thread.Sleep(100);
        Phone.Ui.Invoke(() => { AppCore.Reset(); return 0; });
        Phone.Close();
        // What a new process on the phone starts without: the popup stack and the crash handlers.
        MopupService.Instance = new PopupNavigation();
        typeof(AndroidEnvironment).GetField(nameof(AndroidEnvironment.UnhandledExceptionRaiser), BindingFlags.Static | BindingFlags.NonPublic)!.SetValue(null, null);
    }

    public void Dispose()
    {
        Quit();
        Console.SetOut(console);
        Cloud.Dispose();
    }
}
