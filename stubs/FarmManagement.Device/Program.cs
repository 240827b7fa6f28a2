// Stands in for the phone: starts the Fruit or Plants app as Android does (its MainApplication,
// then MainActivity.OnStart with the start link as the intent's data), opens its window and hands
// the screen to the typed commands.
// Usage: FarmManagement.Device fruit|plants [--link "dbname=x&disableSync=1"]
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Runtime;
using FarmManagement.Device;
using Mopups.Pages;
using Mopups.Services;

var apps = new Dictionary<string, string> { ["fruit"] = "FarmManagement.FruitApp", ["plants"] = "FarmManagement.PlantsApp" };
if (args.Length == 0 || !apps.TryGetValue(args[0], out var assemblyName))
{
    Console.WriteLine("usage: FarmManagement.Device fruit|plants [--link \"dbname=x&disableSync=1\"]");
    return 2;
}
var link = args.SkipWhile(a => a != "--link").Skip(1).FirstOrDefault();

var phone = new Phone(args[0], () => MopupService.Instance.PopupStack, popup => MopupService.Instance.RemovePageAsync((PopupPage)popup));
// What the UI thread does not catch goes to the app's handler; unhandled there, the app dies.
phone.Ui.Unhandled = e =>
{
    if (AndroidEnvironment.RaiseThrowable(e)) return;
    Console.WriteLine($"! the app crashed: {e}");
    Environment.Exit(1);
};

// The apps are loaded by name, as the phone starts an installed package.
var types = Assembly.Load(assemblyName).GetTypes();
var application = phone.Ui.Invoke(() =>
{
    var application = (MauiApplication)Activator.CreateInstance(types.Single(t => t.IsSubclassOf(typeof(MauiApplication))),
        IntPtr.Zero, JniHandleOwnership.DoNotTransfer)!;
    application.OnCreate();
    var activity = (Activity)Activator.CreateInstance(types.Single(t => t.IsSubclassOf(typeof(Activity))))!;
    activity.Intent = new Intent { DataString = link };
    activity.PerformStart();
    return application;
});
MopupService.Instance.Pushed += (_, _) => phone.Shown();
MopupService.Instance.Popped += (_, _) => phone.Shown();
phone.Open(application.Application, application.Services);
phone.Watch();
return phone.Run(Console.In);
