/*
 * SQLite row for a plant source with a name, an MBNumber, an origin relation, a crop and variety,
 * and an optional parent source id.
 */
using SQLite;

namespace FarmManagement.DbModels.Plants;

[Table("PlantSourceTable")]
public class LocalPlantSource : SyncLocalDbItem
{
    public string Name { get; set; } = null!;
    public int MBNumber { get; set; }
    public string OriginRelationId { get; set; } = null!;
    public string CropId { get; set; } = null!;
    public string CropVarietyId { get; set; } = null!;
    public string? ParentId { get; set; }
}
