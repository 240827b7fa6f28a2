/*
 * These tests check shared models and helpers directly, without a device or pages. The exception
 * is the last test, which makes its own Cloud and signed-in Device to save and reload a stored
 * statistic.
 */
using FarmManagement.Core.DotNetExtensions;
using FarmManagement.Firebase.Services;
using FarmManagement.MauiExtensions;
using FarmManagement.Models;
using FarmManagement.Service.Interfaces.CloudDb;

namespace FarmManagement.Tests;

/// <summary>Shared models and helpers that the jobs rest on: week days, positional collections, box keys, stored statistics.</summary>
[Collection("Cloud")]
public class ModelTests
{
    private sealed class Row : IIndexable { public int Index { get; set; } }

    [Fact]
    public void SundayBelongsToTheWeekOfTheMondayBeforeIt()
    {
        // A Sunday maps to the Monday six days before it. An offset of −1 goes back one more week,
        // so the result is seven days earlier.
        Assert.Equal(new DateTime(2026, 12, 14), new DateTime(2026, 12, 20).GetMonday());
        Assert.Equal(new DateTime(2026, 12, 7), DateExtensions.MondayByWeekOffset(new DateTime(2026, 12, 20), -1));
    }

    [Fact]
    public void CollectionIndexesFollowPositionsAfterInsertRemoveAndMove()
    {
        // Three rows, then an insert at position 1, gives four. Removing the first leaves three,
        // and moving the last to the front still leaves three, so each Index has to match the
        // row's final place.
        var rows = new MauiCollection<Row> { new(), new(), new() };
        rows.Insert(1, new Row());
        rows.RemoveAt(0);
        rows.Move(2, 0);
        Assert.Equal([0, 1, 2], rows.Select(r => r.Index));
    }

    [Fact]
    public void NewBoxWithoutIdCanBeKeyed() => Assert.Single(new HashSet<BoxType> { new() { Name = "crate" } });

    [Fact]
    public async Task SectorStatisticsKeepTheirIdInTheCloud()
    {
        // The class has no cloud of its own, so the test makes one, and using disposes it at the
        // end.
        using var cloud = new Cloud();
        // The cast checks that the registered service is SectorStatisticService before it is used.
        var service = (SectorStatisticService)(await new Device(cloud).SignIn()).Get<ISectorStatisticService>();
        var saved = await service.Save(new SectorStatistics { Day = DateTime.Today, SectorId = "sector-1", HourlyAverage = 12 });
        // Reading the saved statistic back by its id has to return that same id.
        Assert.Equal(saved!.Id, (await service.Get(saved.Id))!.Id);
    }
}
