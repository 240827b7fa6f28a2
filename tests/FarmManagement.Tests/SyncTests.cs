using FarmManagement.Business;
using FarmManagement.Business.Data;
using FarmManagement.Business.Data.Plants;
using FarmManagement.Models;
using FarmManagement.Models.Plants;

namespace FarmManagement.Tests;

/// <summary>SynchronizationEngine between devices that share one cloud folder.</summary>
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
    public async Task PlantOrderMadeOnOnePlantsDeviceReachesAnother()
    {
        Device a = await new Device(cloud, plants: true).SignIn(), b = await new Device(cloud, plants: true).SignIn();
        var order = new PlantOrder { RelationId = "relation-1" };
        await a.Get<PlantOrderHandler>().Save(order);

        await Sync(a);
        await Sync(b);

        Assert.Equal("relation-1", (await b.Get<PlantOrderHandler>().Get(order.Id)).Response?.RelationId);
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

    [Fact]
    public async Task OfflineSyncReportsNoInternetAndKeepsLocalChanges()
    {
        var device = await new Device(cloud).SignIn();
        await device.Get<WorkOrderHandler>().Save(new WorkOrder { Date = DateTime.Today });
        device.Online = false;
        var log = new List<string>();

        await Sync(device, log);

        Assert.Equal(["no internet"], log);
        Assert.Single(await device.Get<WorkOrderHandler>().GetUnSynchronized());
    }
}
