/*
 * Stored harvest sector tied to a location, crop, variety and crop cycle, with a sector type.
 */
using FarmManagement.Models;

namespace FarmManagement.Firebase.DbModels;

public class HarvestSector : FirebaseModel
{
    public string Name { get; set; }

    public string LocationId { get; set; }

    public string CropId { get; set; }

    public string CropVarietyId { get; set; }

    public string CropCycleId { get; set; }

    /// <summary>
    /// A string, so any ordering by this value is textual.
    /// </summary>
    public string SortOrder { get; set; }

    public HarvestSectorType SectorType { get; set; }
}
