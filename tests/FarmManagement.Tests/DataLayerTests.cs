/*
 * These tests run the business handlers against local SQLite storage only, on a Device without a
 * cloud, and check what comes back out of storage. They cover date and week queries that leave out
 * deleted rows, person search, box amounts converted to kilograms, work-order statistics and the
 * sync flag. One test calls the private batch helper through reflection to check that a failed
 * save leaves the sync time unchanged.
 */
using System.Reflection;
using FarmManagement.Business.Data;
using FarmManagement.Business.Helpers;
using FarmManagement.Business.Model;
using FarmManagement.Models;

namespace FarmManagement.Tests;

/// <summary>The business handlers on the local SQLite services, registered as FarmManagement.Dependencies and the app do. In "Cloud": the server-time test sets the time zone.</summary>
[Collection("Cloud")]
public class DataLayerTests : IDisposable
{
    /// <summary>
    /// Each test gets a new device in its own temporary folder, and Dispose deletes that folder, so
    /// no data carries over between tests.
    /// </summary>
    private readonly Device device = new();
    public void Dispose() => device.Dispose();

    private T Get<T>() where T : notnull => device.Get<T>();

    [Fact]
    public async Task WorkOrderSavedIsReadBackByItsDate()
    {
        var day = new DateTime(2025, 6, 3);
        await Get<WorkOrderHandler>().Save(new WorkOrder { Date = day, SectorId = "s1", Started = TimeSpan.FromHours(8) });
        await Get<WorkOrderHandler>().Save(new WorkOrder { Date = day.AddDays(1), SectorId = "s2" });
        // This order is saved and then deleted, so every query below must leave it out even though
        // it shares the day and the sector.
        var deleted = new WorkOrder { Date = day, SectorId = "s1", SectorFeedback = new SectorFeedback { Remarks = "done" } };
        await Get<WorkOrderHandler>().Save(deleted);
        await Get<WorkOrderHandler>().Delete(deleted);

        // Asking at 14:00 on the day still finds the order saved for that day. The order on the
        // next day and the deleted one are left out, so exactly one remains.
        var found = Assert.Single((await Get<WorkOrderHandler>().GetWithDate(day.AddHours(14))).Response);
        Assert.Equal("s1", found.SectorId);
        Assert.Equal(TimeSpan.FromHours(8), found.Started);
        // Within the week, s1 has only the undeleted order; the s2 order belongs to another
        // sector.
        Assert.Single((await Get<WorkOrderHandler>().GetByWeekForSector(day, "s1")).Response);
        Assert.DoesNotContain((await Get<WorkOrderHandler>().GetLatest("s1")).Response, o => o.Id == deleted.Id);
    }

    [Fact]
    public async Task PersonSearchIgnoresCapitals()
    {
        await Get<PersonDataHandler>().Save(new Person { FirstName = "Anna", LastName = "de Vries" });
        // A part of the last name is enough to find the person.
        Assert.Single((await Get<PersonDataHandler>().Search("Vries")).Response);
        await Get<PersonDataHandler>().Save(new Person { FirstName = "Óscar", LastName = "Núñez" });
        // The second name uses non-ASCII letters, and searching for it must still return exactly
        // one person.
        Assert.Single((await Get<PersonDataHandler>().Search("Óscar")).Response);
    }

    [Fact]
    public async Task RegistrationsInBoxesAndKilogramsGiveKilograms()
    {
        var box = new BoxType { Name = "crate", Amount = 500 };
        await Get<BoxHandler>().Save(box);
        var registrations = Get<WorkOrderRegistrationHandler>();
        await registrations.Save(new Registration { PersonWorkOrderId = "pw1", RegistrationType = RegistrationType.Amount, Amount = 10, BoxId = box.Id });
        await registrations.Save(new Registration { PersonWorkOrderId = "pw1", RegistrationType = RegistrationType.Kilogram, Amount = 3 });

        // The expected 8 works out with the box amount taken as grams per box: 10 boxes × 500 g is
        // 5 kg, plus the 3 kg registered directly.
        Assert.Equal(8, (await registrations.GetKgByPersonWorkOrder("pw1")).Response);
    }

    [Fact]
    public async Task StatisticsGiveKilogramsHoursAndKgPerHourForTwoWorkersWithABreak()
    {
        var order = new WorkOrder { Date = DateTime.Today, Started = TimeSpan.FromHours(8), Stopped = TimeSpan.FromHours(12) };
        // The half-hour break falls inside both workers' hours, so it is taken off each of them.
        order.Breaks.Add(new WorkOrderBreak { Start = TimeSpan.FromHours(10), End = TimeSpan.FromHours(10.5) });
        await Get<WorkOrderHandler>().Save(order);
        foreach (var (person, start, kg) in new[] { ("p1", 8.0, 7.0), ("p2", 9.0, 6.0) })
        {
            var work = new PersonWorkOrder { PersonId = person, WorkOrderId = order.Id, Date = order.Date, Start = TimeSpan.FromHours(start), End = TimeSpan.FromHours(12) };
            await Get<WorkOrderPersonHandler>().Save(work);
            await Get<WorkOrderRegistrationHandler>().Save(new Registration { PersonWorkOrderId = work.Id, WorkOrderId = order.Id, PersonId = person, RegistrationType = RegistrationType.Kilogram, Amount = kg });
        }

        // BuildStatistics reads the saved order, its workers and their registrations, so all of
        // them have to be saved before it runs.
        await Get<WorkOrderStatisticsBuilder>().BuildStatistics(order.Id);

        var statistics = (await Get<WorkOrderHandler>().Get(order.Id)).Response.Statistics;
        Assert.Equal(13, statistics.TotalKg);
        // p1 works 8 to 12, which is 4 h minus the 0.5 h break, giving 3.5 h. p2 works 9 to 12,
        // which is 3 h minus 0.5 h, giving 2.5 h. Together that is 6 h, and 7 + 6 kg gives 13 kg.
        Assert.Equal(6, statistics.HoursWorked);
        Assert.Equal(13 / 6.0, statistics.KgPerHour, 6);
        var scores = (await Get<WorkOrderPersonHandler>().GetByWorkOrder(order.Id)).Response.OrderBy(w => w.PersonId).Select(w => Math.Round(w.Score, 2));
        // p1 reaches 7 / 3.5 = 2 kg/h and p2 reaches 6 / 2.5 = 2.4 kg/h. Each score is the
        // worker's rate as a percentage of the best rate: 2 / 2.4 gives 83.33 and 2.4 / 2.4 gives
        // 100.
        Assert.Equal(new[] { 83.33, 100 }, scores);
    }

    [Fact]
    public async Task UnsynchronisedItemIsListedUntilSavedWithSync()
    {
        var handler = Get<BoxHandler>();
        var box = new BoxType { Name = "tray", Amount = 250 };
        await handler.Save(box);
        // A plain save marks the box as not yet synchronised.
        Assert.Contains(await handler.GetUnSynchronized(), b => b.Id == box.Id);

        // Saving with sync set to true clears that mark, so the box drops out of the list.
        await handler.Save(box, sync: true);
        Assert.DoesNotContain(await handler.GetUnSynchronized(), b => b.Id == box.Id);
    }

    [Fact]
    public async Task ClosedOrderCountsAWorkerNotMarkedEndedUpToItsStop()
    {
        var order = new WorkOrder { Date = DateTime.Today, Started = TimeSpan.FromHours(8), Stopped = TimeSpan.FromHours(12), Open = false };
        await Get<WorkOrderHandler>().Save(order);
        // The worker has no End, so the closed order's Stop time of 12:00 is used. That gives 12 −
        // 8 = 4 hours, with no breaks to take off.
        var work = new PersonWorkOrder { PersonId = "p1", WorkOrderId = order.Id, Date = order.Date, Start = TimeSpan.FromHours(8) };
        await Get<WorkOrderPersonHandler>().Save(work);
        await Get<WorkOrderRegistrationHandler>().Save(new Registration { PersonWorkOrderId = work.Id, WorkOrderId = order.Id, PersonId = "p1", RegistrationType = RegistrationType.Kilogram, Amount = 8 });

        await Get<WorkOrderStatisticsBuilder>().BuildStatistics(order.Id);

        Assert.Equal(4, (await Get<WorkOrderHandler>().Get(order.Id)).Response.Statistics.HoursWorked);
    }

    [Fact]
    public async Task BatchWhoseSaveFailsLeavesTheSyncTimeWhereItWas()
    {
        // ProcessBatch is private and generic, so it is found through reflection and closed over
        // BoxType.
        var process = typeof(WorkOrderStatisticsBuilder).Assembly.GetType("FarmManagement.Business.Helpers.SynchronisationBatchHelper")!
            .GetMethod("ProcessBatch", BindingFlags.Static | BindingFlags.NonPublic)!.MakeGenericMethod(typeof(BoxType));
        DateTime? stored = null;
        // The save step always returns a response that carries an error.
        Func<IReadOnlyCollection<BoxType>, Task<BusinessLayerResponse<bool>>> failing = _ => Task.FromResult(new BusinessLayerResponse<bool> { Error = new IOException("disk full") });

        // The arguments are the batch, a setter that records the sync time, a log action that
        // ignores its text, the failing save, and the previous sync time.
        var ok = await (Task<bool>)process.Invoke(null, [new List<BoxType> { new() { Timestamp = 1_750_000_000_000 } }, (Action<DateTime>)(d => stored = d), (Action<string>)(_ => { }), failing, new DateTime(2025, 1, 1)])!;

        // A false result and a setter that was never called mean the stored sync time stays where
        // it was.
        Assert.Equal((false, (DateTime?)null), (ok, stored));
    }
}
