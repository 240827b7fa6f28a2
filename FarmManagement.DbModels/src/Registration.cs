/*
 * SQLite row for a registration on a date and time, with a type, an amount, estimated kilograms
 * and optional links to box, sector, work order, person and person work order.
 */
using System;
using FarmManagement.Models;
using SQLite;

namespace FarmManagement.DbModels;

[Table("RegistrationTable")]
public class Registration : SyncLocalDbItem
{
    public DateTime Date { get; set; }
    public TimeSpan Time { get; set; }
    public RegistrationType RegistrationType { get; set; }
    public double Amount { get; set; }
    public double EstimatedKg { get; set; }
    public string? BoxId { get; set; }
    public string? SectorId { get; set; }
    /// <summary>
    /// Marked obsolete but still declared, so it sits in the row alongside WorkOrderId.
    /// </summary>
    [Obsolete]
    public string? HarvestOrderId { get; set; }
    public string? WorkOrderId { get; set; }
    public string? PersonId { get; set; }
    public string? PersonWorkOrderId { get; set; }
}
