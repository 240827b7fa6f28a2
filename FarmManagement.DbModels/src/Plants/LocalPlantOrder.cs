/*
 * SQLite row for a plant order to a relation, with created and delivery dates and its crops and
 * payments as JSON text.
 */
using System;
using SQLite;

namespace FarmManagement.DbModels.Plants;

[Table("PlantOrderTable")]
public class LocalPlantOrder : SyncLocalDbItem
{
    public DateTime CreatedDate { get; set; }
    public DateTime DeliveryDate { get; set; }
    public string CropsJson { get; set; } = null!;
    public string PaymentsJson { get; set; } = null!;
    public string RelationId { get; set; } = null!;
}
