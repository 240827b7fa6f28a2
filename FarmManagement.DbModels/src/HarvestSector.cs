/*
 * SQLite row for a harvest sector, linking location, crop, variety and cycle by id, with a sector
 * type and a double sort order.
 */
using FarmManagement.Models;
using SQLite;

namespace FarmManagement.DbModels;

[Table("HarvestSectorTable")]
public class HarvestSector : SyncLocalDbItem
{
    public string? Name { get; set; }
    public string? LocationId { get; set; }
    public string? CropId { get; set; }
    public string? CropVarietyId { get; set; }
    public string? CropCycleId { get; set; }
    public double SortOrder { get; set; }
    public HarvestSectorType SectorType { get; set; }
}
