/*
 * Stored crop cycle linking a crop, variety, sector and plant source, with its events kept as
 * JSON.
 */
using System;

namespace FarmManagement.Firebase.DbModels;

public class CropCycle : FirebaseModel
{
    public string CropId { get; set; }

    public string CropVarietyId { get; set; }

    public string SectorId { get; set; }

    /// <summary>
    /// Nullable here; the builder turns null into DateTime.MinValue.
    /// </summary>
    public DateTime? StartDate { get; set; }

    public DateTime? EndDate { get; set; }

    public string PlantSourceId { get; set; }

    /// <summary>
    /// Serialized list of the cycle's events; null when there are none.
    /// </summary>
    public string EventsJson { get; set; }
}
