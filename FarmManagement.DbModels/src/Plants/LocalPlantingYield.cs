/*
 * SQLite row recording an amount from a plant source planted into a target sector, with a creation
 * time and an optional person.
 */
using System;
using SQLite;

namespace FarmManagement.DbModels.Plants;

[Table("PlantingYieldTable")]
public class LocalPlantingYield : SyncLocalDbItem
{
    public string TargetSectorId { get; set; } = null!;
    public DateTime Created { get; set; }
    public string PlantSourceId { get; set; } = null!;
    public int Amount { get; set; }
    public string? ByPersonId { get; set; }
}
