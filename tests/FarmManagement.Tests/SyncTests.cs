using FarmManagement.Business;
using FarmManagement.Business.Data;
using FarmManagement.Business.Data.Plants;
using FarmManagement.Models;
using FarmManagement.Models.Plants;

namespace FarmManagement.Tests;

/// <summary>SynchronizationEngine between devices that share one cloud folder, and the apps' home sync.</summary>
[Collection("Cloud")]
public class SyncTests : IDisposable
{
    private readonly Cloud cloud = new();
    public void Dispose() => cloud.Dispose();

    private static Task Sync(Device device, List<string>? log = null) => device.Get<SynchronizationEngine>().StartDefaultSync(line => log?.Add(line));

    private static async Task<WorkOrder?> Order(Device device, string id) => (await device.Get<WorkOrderHandler>().Get(id)).Response;

    [Fact]
    public async Task WorkOrderMadeOnOneDeviceReachesAnother()
    {
        Device a = await new Device(cloud).SignIn(), b = await new Device(cloud).SignIn();
        var order = new WorkOrder { Date = DateTime.Today, SectorId = "sector-1", Open = true };
        await a.Get<WorkOrderHandler>().Save(order);

        await Sync(a);
        Assert.Null(await Order(b, order.Id));
        await Sync(b);

        Assert.Equal("sector-1", (await Order(b, order.Id))!.SectorId);
        Assert.Empty(await a.Get<WorkOrderHandler>().GetUnSynchronized());
    }

    [Fact]
    public async Task PlantOrderMadeOnAnotherDeviceReachesThePlantsAppOnItsHomeSync()
    {
        using var app = new AppHarness("plants");
        app.SignIn();
        Idle(app);
        using var office = await new Device(app.Cloud, plants: true).SignIn("office@demofarm.example", "office1234");
        var order = new PlantOrder { RelationId = "relation-1" };
        await office.Get<PlantOrderHandler>().Save(order);
        await Sync(office);

        HomeSync(app);

        Assert.Equal("relation-1", (await app.Get<PlantOrderHandler>().Get(order.Id)).Response?.RelationId);
    }

    [Fact]
    public async Task OrderChangedOnBothDevicesTakesTheLastSyncedChange()
    {
        Device a = await new Device(cloud).SignIn(), b = await new Device(cloud).SignIn();
        var order = new WorkOrder { Date = DateTime.Today, SectorId = "sector-1" };
        await a.Get<WorkOrderHandler>().Save(order);
        await Sync(a);
        await Sync(b);

        foreach (var (device, sector) in new[] { (a, "from-a"), (b, "from-b") })
        {
            var local = (await Order(device, order.Id))!;
            local.SectorId = sector;
            await device.Get<WorkOrderHandler>().Save(local);
            await Sync(device);
        }
        await Sync(a);

        Assert.Equal(("from-b", "from-b"), ((await Order(a, order.Id))!.SectorId, (await Order(b, order.Id))!.SectorId));
    }

    /// <summary>Waits until the home page's sync (the first load's, which may not have begun yet) has ended.</summary>
    private static void Idle(AppHarness app)
    {
        for (var i = 0; i < 300 && (app.Screen.Contains(" (busy)") || app.Get<Models.Core.ApplicationViewState>().Session.SychronizedTime == DateTime.MinValue); i++) Thread.Sleep(100);
    }

    /// <summary>Taps Sync now (or Reload all data) on the home page and waits until the sync it starts has ended.</summary>
    private static void HomeSync(AppHarness app, string tap = "Sync now")
    {
        Idle(app);
        var before = app.Get<Models.Core.ApplicationViewState>().Session.SychronizedTime;
        app.Run($"tap {tap}");
        for (var i = 0; i < 300 && app.Get<Models.Core.ApplicationViewState>().Session.SychronizedTime == before; i++) Thread.Sleep(100);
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
        HomeSync(app);
        Assert.NotNull((await app.Get<WorkOrderHandler>().Get(order.Id)).Response);

        await app.Get<WorkOrderHandler>().DestroyBefore(DateTime.Today.AddDays(1)); // as the team leaders' cleanup removes old work
        var mine = new WorkOrder { Date = DateTime.Today, Open = true };
        await app.Get<WorkOrderHandler>().Save(mine);
        Assert.Contains("no internet", app.Run("offline", "tap Sync now", "wait no internet"));
        Assert.Equal([mine.Id], (await app.Get<WorkOrderHandler>().GetUnSynchronized()).Select(o => o.Id));
        app.Run("online");
        HomeSync(app);
        Assert.Empty(await app.Get<WorkOrderHandler>().GetUnSynchronized());
        Assert.Null((await app.Get<WorkOrderHandler>().Get(order.Id)).Response);

        HomeSync(app, "Reload all data");
        Assert.NotNull((await app.Get<WorkOrderHandler>().Get(order.Id)).Response);
    }
}
