/*
 * Tests SynchronizationEngine with Device instances signed into one Cloud per test, which Dispose
 * tears down, and tests the home page sync of full AppHarness apps. Sync runs an engine's default
 * sync; Idle waits until the home page is not syncing, and HomeSync taps a sync button then polls
 * until the expected result is seen. The tests cover delivery between devices, conflicting edits,
 * syncs after StopAll or over a running sync, a settings sync skipped while busy, upload-only with
 * a valid and a refused token, settings fetched at initialization, and offline sync.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using FarmManagement.Business;
using FarmManagement.Business.Data;
using FarmManagement.Business.Data.Plants;
using FarmManagement.Models;
using FarmManagement.Models.Core;
using FarmManagement.Models.Plants;

namespace FarmManagement.Tests;

/// <summary>SynchronizationEngine between devices that share one cloud folder, and the apps' home sync.</summary>
[Collection("Cloud")]
public class SyncTests : IDisposable
{
    private readonly Cloud cloud = new();
    public void Dispose() => cloud.Dispose();

    /// <summary>
    /// The log is optional; each line is added only when a list is given.
    /// </summary>
    private static Task Sync(Device device, List<string>? log = null) => device.Get<SynchronizationEngine>().StartDefaultSync(line => log?.Add(line));

    /// <summary>
    /// Response is null when the order is not on that device.
    /// </summary>
    private static async Task<WorkOrder?> Order(Device device, string id) => (await device.Get<WorkOrderHandler>().Get(id)).Response;

    [Fact]
    public async Task WorkOrderMadeOnOneDeviceReachesAnother()
    {
        Device a = await new Device(cloud).SignIn(), b = await new Device(cloud).SignIn();
        var order = new WorkOrder { Date = DateTime.Today, SectorId = "sector-1", Open = true };
        await a.Get<WorkOrderHandler>().Save(order);

        await Sync(a);
        // a's sync alone does not put the order on b; b has to sync too.
        Assert.Null(await Order(b, order.Id));
        await Sync(b);

        Assert.Equal("sector-1", (await Order(b, order.Id))!.SectorId);
        // After its sync, a has nothing left unsynchronized.
        Assert.Empty(await a.Get<WorkOrderHandler>().GetUnSynchronized());
    }

    [Fact]
    public async Task PlantOrderMadeOnAnotherDeviceReachesThePlantsAppOnItsHomeSync()
    {
        using var app = new AppHarness("plants");
        app.SignIn();
        // The office device writes only after the app's first home sync has ended, so the next tap
        // starts a new sync.
        Idle(app);
        using var office = await new Device(app.Cloud, plants: true).SignIn("office@demofarm.example", "office1234");
        var order = new PlantOrder { RelationId = "relation-1" };
        await office.Get<PlantOrderHandler>().Save(order);
        await Sync(office);

        await HomeSync(app, async () => (await app.Get<PlantOrderHandler>().Get(order.Id)).Response?.RelationId == "relation-1");
    }

    [Fact]
    public async Task OrderChangedOnBothDevicesTakesTheLastSyncedChange()
    {
        Device a = await new Device(cloud).SignIn(), b = await new Device(cloud).SignIn();
        var order = new WorkOrder { Date = DateTime.Today, SectorId = "sector-1" };
        await a.Get<WorkOrderHandler>().Save(order);
        await Sync(a);
        await Sync(b);

        // a saves and syncs first, then b, so b's edit is the last one synced.
        foreach (var (device, sector) in new[] { (a, "from-a"), (b, "from-b") })
        {
            var local = (await Order(device, order.Id))!;
            local.SectorId = sector;
            await device.Get<WorkOrderHandler>().Save(local);
            await Sync(device);
        }
        // a syncs once more to fetch b's edit; both end with "from-b".
        await Sync(a);

        Assert.Equal(("from-b", "from-b"), ((await Order(a, order.Id))!.SectorId, (await Order(b, order.Id))!.SectorId));
    }

    [Fact]
    public async Task SyncAfterStopAllOrOverARunningSyncStillUploadsTheSettings()
    {
        var a = await new Device(cloud).SignIn();
        var boxes = a.Get<BoxHandler>();
        await boxes.Save(new BoxType { Name = "after stop", Amount = 250 });
        // StopAll before the sync; the sync that follows must still upload the box.
        a.Get<SynchronizationEngine>().StopAll();
        await Sync(a);
        Assert.Empty(await boxes.GetUnSynchronized());

        await boxes.Save(new BoxType { Name = "over a running sync", Amount = 500 });
        // Not awaited, so the second Sync starts while the first runs; after both, nothing is left
        // unsynchronized.
        var running = Sync(a);
        await Sync(a);
        await running;
        Assert.Empty(await boxes.GetUnSynchronized());
    }

    [Fact]
    public async Task SettingsSyncSkippedWhileAnotherSyncRunsLeavesTheirChangesToTheNextSync()
    {
        Device a = await new Device(cloud).SignIn(), b = await new Device(cloud).SignIn();
        await Sync(a);
        var box = new BoxType { Name = "from b", Amount = 300 };
        await b.Get<BoxHandler>().Save(box);
        await Sync(b);

        var engine = a.Get<SynchronizationEngine>();
        // Setting the private currentCancelationToken to a non-null value makes the engine look
        // busy, as during another sync; StartSettingsSync is then called by reflection in that
        // state.
        var busy = typeof(SynchronizationEngine).GetField("currentCancelationToken", BindingFlags.Instance | BindingFlags.NonPublic)!;
        busy.SetValue(engine, (CancellationToken?)CancellationToken.None); // as while another sync runs
        await (Task)typeof(SynchronizationEngine).GetMethod("StartSettingsSync", BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(engine, null)!;
        // Cleared again, so the next default sync runs and must bring b's box.
        busy.SetValue(engine, null);
        await Sync(a);

        Assert.Equal("from b", (await a.Get<BoxHandler>().Get(box.Id)).Response?.Name);
    }

    [Fact]
    public async Task UploadOnlyEndsWithThePendingWorkInTheCloud()
    {
        var fruit = await new Device(cloud).SignIn();
        var order = new WorkOrder { Date = DateTime.Today, SectorId = "sector-1", Open = true };
        await fruit.Get<WorkOrderHandler>().Save(order);
        var work = new PersonWorkOrder { WorkOrderId = order.Id, PersonId = "-AdminPerson00000001", Date = order.Date };
        await fruit.Get<WorkOrderPersonHandler>().Save(work);
        await fruit.Get<WorkOrderRegistrationHandler>().Save(new Registration { WorkOrderId = order.Id, PersonWorkOrderId = work.Id, RegistrationType = RegistrationType.Kilogram, Amount = 2, Date = DateTime.Today });
        var plants = await new Device(cloud, plants: true).SignIn();
        await plants.Get<StockActionHandler>().Save(new StockAction { Action = StockActionType.Add, StockType = StockType.Sprout, Amount = 50, PlantSourceId = "-PlantSource00000001", Date = DateTime.Now });

        // Each device uploads only; afterwards none of the four handlers has anything pending.
        await fruit.Get<SynchronizationEngine>().UploadDataOnly();
        await plants.Get<SynchronizationEngine>().UploadDataOnly();

        Assert.Empty(await fruit.Get<WorkOrderHandler>().GetUnSynchronized());
        Assert.Empty(await fruit.Get<WorkOrderPersonHandler>().GetUnSynchronized());
        Assert.Empty(await fruit.Get<WorkOrderRegistrationHandler>().GetUnSynchronized());
        Assert.Empty(await plants.Get<StockActionHandler>().GetUnSynchronized());

        foreach (var device in new[] { fruit, plants })
        {
            var session = device.Get<ApplicationViewState>().Session;
            (session.AuthToken, session.ExpireTicks) = ("revoked.token", DateTime.UtcNow.AddHours(1).Ticks);
        }
        await fruit.Get<WorkOrderHandler>().Save(new WorkOrder { Date = DateTime.Today, SectorId = "refused" });
        await plants.Get<StockActionHandler>().Save(new StockAction { Action = StockActionType.Add, StockType = StockType.Sprout, Amount = 5, PlantSourceId = "-PlantSource00000001", Date = DateTime.Now });
        await Assert.ThrowsAnyAsync<Exception>(() => fruit.Get<SynchronizationEngine>().UploadDataOnly());
        await Assert.ThrowsAnyAsync<Exception>(() => plants.Get<SynchronizationEngine>().UploadDataOnly());
        Assert.NotEmpty(await fruit.Get<WorkOrderHandler>().GetUnSynchronized());
    }

    [Fact]
    public async Task SettingsMissingAtStartAreFetchedUpToNow()
    {
        var office = await new Device(cloud).SignIn();
        // Settings are changed in the cloud before device a is created, so a must fetch them
        // during Initialize.
        Assert.True((await office.Get<BusinessSettingsHandler>().Upload(new BusinessSettings { Id = "-Business0000000001", Name = "Renamed today" })).Success);
        var a = await new Device(cloud).SignIn();

        Assert.Equal(InitializationResponse.Ok, await a.Get<InitializationEngine>().Initialize(false, _ => { }));
        Assert.Equal("Renamed today", (await a.Get<BusinessSettingsHandler>().GetFirstOrDefault()).Response?.Name);
    }

    /// <summary>Waits until the home page's sync (the first load's, which may not have begun yet) has ended and no other sync runs, so that a tap starts one.</summary>
    private static void Idle(AppHarness app)
    {
        // Busy while the screen shows " (busy)", while no sync has yet set SychronizedTime away
        // from MinValue, or while app.Syncing is set.
        bool Busy() => app.Screen.Contains(" (busy)") || app.Get<Models.Core.ApplicationViewState>().Session.SychronizedTime == DateTime.MinValue || app.Syncing;
        // Up to 300 looks, 100 ms apart, which is 30 s.
        for (var i = 0; i < 300 && Busy(); i++) Thread.Sleep(100);
        Assert.False(Busy(), "the home page's sync, or another, still ran after 30 s");
    }

    /// <summary>Taps Sync now (or Reload all data) on the home page once no sync runs, and waits (up to 30 s) until the sync it starts has done what the test looks for.</summary>
    private static async Task HomeSync(AppHarness app, Func<Task<bool>> done, string tap = "Sync now", [CallerArgumentExpression(nameof(done))] string what = "")
    {
        Idle(app);
        app.Run($"tap {tap}");
        // Polls done up to 300 times, 100 ms apart, then asserts it once more.
        for (var i = 0; i < 300 && !await done(); i++) await Task.Delay(100);
        Assert.True(await done(), $"after {tap}, not done in 30 s: {what}");
    }

    [Fact]
    public async Task FruitHomeSyncOfflineReportsNoInternetAndReloadAllDataFetchesWhatTheDefaultSyncSkips()
    {
        using var app = new AppHarness("fruit");
        app.SignIn();
        Idle(app);
        using var office = await new Device(app.Cloud).SignIn("office@demofarm.example", "office1234");
        var order = new WorkOrder { Date = DateTime.Today, Open = true, AssignedLeaderId = "-AdminAccount0000001" };
        await office.Get<WorkOrderHandler>().Save(order);
        await Sync(office);
        await HomeSync(app, async () => (await app.Get<WorkOrderHandler>().Get(order.Id)).Response != null);

        // Destroying everything before tomorrow removes the office order locally, including
        // today's.
        await app.Get<WorkOrderHandler>().DestroyBefore(DateTime.Today.AddDays(1)); // as the team leaders' cleanup removes old work
        var mine = new WorkOrder { Date = DateTime.Today, Open = true };
        await app.Get<WorkOrderHandler>().Save(mine);
        // Offline, the tap reports no internet, and the local order remains the only
        // unsynchronized one.
        Assert.Contains("no internet", app.Run("offline", "tap Sync now", "wait no internet"));
        Assert.Equal([mine.Id], (await app.Get<WorkOrderHandler>().GetUnSynchronized()).Select(o => o.Id));
        app.Run("online");
        await HomeSync(app, async () => !(await app.Get<WorkOrderHandler>().GetUnSynchronized()).Any());
        Idle(app);
        // The default sync does not fetch the destroyed order back; only "Reload all data" does,
        // below.
        Assert.Null((await app.Get<WorkOrderHandler>().Get(order.Id)).Response);

        await HomeSync(app, async () => (await app.Get<WorkOrderHandler>().Get(order.Id)).Response != null, "Reload all data");
    }

    [Fact]
    public async Task FruitSyncNowReloadsTheHomePageOnTheUiThread()
    {
        using var app = new AppHarness("fruit");
        app.SignIn();
        Idle(app);
        // The home page's view model is read on the UI thread from the current Shell page.
        var home = app.Phone.Ui.Invoke(() => (FarmManagement.Views.Pages.MainPageViewModel)Microsoft.Maui.Controls.Shell.Current.CurrentPage.BindingContext);
        bool reloaded = false, offUi = false;
        // IsDispatchRequired is true off the UI thread, so offUi records whether any LastSyncTime
        // change was raised elsewhere.
        home.PropertyChanged += (_, e) => { if (e.PropertyName == nameof(home.LastSyncTime)) { offUi |= app.Phone.Ui.IsDispatchRequired; reloaded = true; } };
        await HomeSync(app, () => Task.FromResult(reloaded));
        Assert.False(offUi);
    }
}
