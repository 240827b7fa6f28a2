/*
 * SQLite row for a work order, holding the created time, date, open flag, start and stop times,
 * and the leader, harvest order, sector, cycle and box ids. It also has text columns for feedback,
 * statistics and breaks.
 */
using System;
using FarmManagement.Models;
using SQLite;

namespace FarmManagement.DbModels;

[Table("WorkOrderTable")]
public class WorkOrder : SyncLocalDbItem
{
    public DateTime Created { get; set; }
    public DateTime Date { get; set; }
    public bool Open { get; set; }
    public TimeSpan Started { get; set; }
    public TimeSpan Stopped { get; set; }
    public string AssignedLeaderId { get; set; } = "";
    public string AssignedLeaderPersonId { get; set; } = "";
    public string HarvestOrderId { get; set; } = "";
    public string SectorId { get; set; } = "";
    public string SectorFeedback { get; set; } = "";
    public string Statistics { get; set; } = "";
    public string Breaks { get; set; } = "";
    public string CropCycleId { get; set; } = "";
    public string BoxId { get; set; } = "";

    /// <summary>
    /// New rows start with RegistrationType.Amount unless it is set, and their string columns start
    /// empty rather than null.
    /// </summary>
    public FarmManagement.Models.RegistrationType RegistrationType { get; set; } = RegistrationType.Amount;
}
