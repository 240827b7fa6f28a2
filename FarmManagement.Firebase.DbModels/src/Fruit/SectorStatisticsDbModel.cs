/*
 * Stored hourly average for one sector and day, with conversions to and from SectorStatistics. The
 * day is kept as a "yyyy-MM-dd" string and parsed back on read.
 */
using System;
using FarmManagement.Models;

namespace FarmManagement.Firebase.DbModels.Fruit;

public class SectorStatisticsDbModel : FirebaseModel
{
    public string Day { get; set; }

    public double HourlyAverage { get; set; }

    public string SectorId { get; set; }

    internal static SectorStatisticsDbModel FromModel(SectorStatistics statistics)
    {
        var model = new SectorStatisticsDbModel
        {
            Day = statistics.Day.ToString("yyyy-MM-dd"),
            SectorId = statistics.SectorId,
            HourlyAverage = statistics.HourlyAverage,
        };
        model.LoadFromModel(statistics);
        return model;
    }

    internal static SectorStatistics ToModel(SectorStatisticsDbModel dbModel)
    {
        // A missing record returns null instead of throwing.
        if (dbModel == null)
            return null;

        var model = new SectorStatistics
        {
            Day = DateTime.Parse(dbModel.Day),
            SectorId = dbModel.SectorId,
            HourlyAverage = dbModel.HourlyAverage,
        };
        // Runs last so the sync metadata and the synchronized flag are added to the built model.
        dbModel.SetToModel(model);
        return model;
    }
}
