/*
 * SQLite row for a pallet of a plant order, with its creation time and an optional shipment id.
 */
using System;
using SQLite;

namespace FarmManagement.DbModels.Plants;

[Table("OrderPalletTable")]
public class LocalOrderPallet : SyncLocalDbItem
{
    public DateTime Created { get; set; }
    public string OrderId { get; set; } = null!;
    public string? ShipmentId { get; set; }
}
