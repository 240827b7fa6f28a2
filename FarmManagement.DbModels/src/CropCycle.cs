/*
 * SQLite row for a crop cycle, holding crop, variety and sector ids, start and end dates, and its
 * events as JSON text.
 */
using System;
using SQLite;

namespace FarmManagement.DbModels;

[Table("CropCycleTable")]
public class CropCycle : SyncLocalDbItem
{
    public string? CropId { get; set; }
    public string? CropVarietyId { get; set; }
    public string? SectorId { get; set; }

    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    public string? EventsJson { get; set; }
}
