/*
 * Stores a work order's day, run times, leader, sector, crop cycle, box and registration type,
 * plus its sector feedback and statistics objects, in the Firebase record shape, and converts it
 * to and from WorkOrder. FromModel copies the fields, adds metadata through LoadFromModel and then
 * writes the breaks as JSON. ToModel copies the fields back, converts the date string through
 * StringDateHelper, adds metadata through SetToModel, and parses the breaks JSON when there is
 * any. SectorFeedback and Statistics are passed by reference in both directions, so the record and
 * the model share those objects.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using FarmManagement.Core;
using FarmManagement.Models;

namespace FarmManagement.Firebase.DbModels.Fruit;

public class WorkOrderDbModel : FirebaseModel
{
    public DateTime Created { get; set; }

    /// <summary>
    /// A date kept as a string, written and read by StringDateHelper.
    /// </summary>
    public string Date { get; set; }

    public bool Open { get; set; }

    public TimeSpan Started { get; set; }

    public TimeSpan Stopped { get; set; }

    public string AssignedLeaderId { get; set; }

    /// <summary>
    /// Marked obsolete but still copied in both directions.
    /// </summary>
    [Obsolete]
    public string HarvestOrderId { get; set; }

    public string SectorId { get; set; }

    /// <summary>
    /// The break list serialized as JSON.
    /// </summary>
    public string Breaks { get; set; }

    public double KgPerHour { get; set; }

    public double KgPerHourPerPerson { get; set; }

    /// <summary>
    /// Starts as a new instance so it is not null on a fresh record; the same applies to
    /// Statistics.
    /// </summary>
    public SectorFeedback SectorFeedback { get; set; } = new SectorFeedback();

    public WorkOrderStatistic Statistics { get; set; } = new WorkOrderStatistic();

    public string CropCycleId { get; set; }

    /// <summary>
    /// New records default to registering by amount.
    /// </summary>
    public RegistrationType RegistrationType { get; set; } = RegistrationType.Amount;

    public string BoxId { get; set; }

    public string AssignedLeaderPersonId { get; set; }

    internal static WorkOrderDbModel FromModel(WorkOrder order)
    {
        var model = new WorkOrderDbModel
        {
            RegistrationType = order.RegistrationType,
            BoxId = order.BoxId,
            Created = order.Created,
            CropCycleId = order.CropCycleId,
            AssignedLeaderId = order.AssignedLeaderId,
            AssignedLeaderPersonId = order.AssignedLeaderPersonId,
            Date = StringDateHelper.FromDateTime(order.Date),
            Started = order.Started,
            Stopped = order.Stopped,
            Open = order.Open,
            SectorId = order.SectorId,
            HarvestOrderId = order.HarvestOrderId,
            SectorFeedback = order.SectorFeedback,
            Statistics = order.Statistics
        };
        // Adds Id, Timestamp, IsDeleted and ChangedBy from the order.
        model.LoadFromModel(order);

        // A null break list leaves Breaks null; an empty list is written as "[]".
        if (order.Breaks != null)
            model.Breaks = JsonSerializer.Serialize(order.Breaks);
        return model;
    }

    internal static WorkOrder ToModel(WorkOrderDbModel dbModel)
    {
        var model = new WorkOrder
        {
            BoxId = dbModel.BoxId,
            RegistrationType = dbModel.RegistrationType,
            CropCycleId = dbModel.CropCycleId,
            Created = dbModel.Created,
            AssignedLeaderId = dbModel.AssignedLeaderId,
            AssignedLeaderPersonId = dbModel.AssignedLeaderPersonId,
            Date = StringDateHelper.ToDateTime(dbModel.Date),
            Started = dbModel.Started,
            Stopped = dbModel.Stopped,
            Open = dbModel.Open,
            SectorId = dbModel.SectorId,
            HarvestOrderId = dbModel.HarvestOrderId,
            SectorFeedback = dbModel.SectorFeedback,
            Statistics = dbModel.Statistics
        };
        dbModel.SetToModel(model);
        // Null or empty strings leave model.Breaks as the constructor set it.
        if (!string.IsNullOrEmpty(dbModel.Breaks))
            model.Breaks = JsonSerializer.Deserialize<List<WorkOrderBreak>>(dbModel.Breaks);
        return model;
    }
}
