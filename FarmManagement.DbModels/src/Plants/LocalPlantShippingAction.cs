/*
 * SQLite row for a plant shipment to a relation, with its pallets as JSON text, a ship date and an
 * optional Cmr.
 */
using System;
using SQLite;

namespace FarmManagement.DbModels.Plants;

[Table("PlantShippingActionTable")]
public class LocalPlantShippingAction : SyncLocalDbItem
{
    public string PalletJson { get; set; } = null!;
    public string RelationId { get; set; } = null!;
    public DateTime ShippedDate { get; set; }
    public string? Cmr { get; set; }
}
