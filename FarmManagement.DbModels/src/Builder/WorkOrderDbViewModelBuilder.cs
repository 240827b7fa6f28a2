/*
 * Converts work orders between the database WorkOrder, which stores sector feedback, statistics
 * and breaks as JSON strings, and Models.WorkOrder, which holds them as SectorFeedback,
 * WorkOrderStatistic and a list of WorkOrderBreak. Twelve scalar fields are copied directly. Each
 * JSON property is converted only when present, and the base helper runs last in both directions.
 */
using FarmManagement.Core.ViewBuilder;
using FarmManagement.Models;
using System.Text.Json;

namespace FarmManagement.DbModels.Builder;

public class WorkOrderDbViewModelBuilder : DbBaseViewModelBuilder,
    IViewModelBuilder<WorkOrder, Models.WorkOrder>
{
    public async Task<Models.WorkOrder> BuildModel(WorkOrder dbModel)
    {
        var result = new Models.WorkOrder
        {
            RegistrationType = dbModel.RegistrationType,
            SectorId = dbModel.SectorId,
            CropCycleId = dbModel.CropCycleId,
            AssignedLeaderId = dbModel.AssignedLeaderId,
            AssignedLeaderPersonId = dbModel.AssignedLeaderPersonId,
            Created = dbModel.Created,
            Date = dbModel.Date,
            BoxId = dbModel.BoxId,
            HarvestOrderId = dbModel.HarvestOrderId,
            Open = dbModel.Open,
            Started = dbModel.Started,
            Stopped = dbModel.Stopped
        };

        // Null or empty text is skipped, leaving the model property at its default. Non-empty text
        // that is not valid JSON for the target type throws a JsonException out of BuildModel,
        // since there is no catch here.
        if (!string.IsNullOrEmpty(dbModel.SectorFeedback))
        {
            result.SectorFeedback = JsonSerializer.Deserialize<SectorFeedback>(dbModel.SectorFeedback);
        }

        if (!string.IsNullOrEmpty(dbModel.Statistics))
        {
            result.Statistics = JsonSerializer.Deserialize<WorkOrderStatistic>(dbModel.Statistics);
        }

        if (!string.IsNullOrEmpty(dbModel.Breaks))
        {
            result.Breaks = JsonSerializer.Deserialize<List<WorkOrderBreak>>(dbModel.Breaks);
        }

        SetSyncProperties(result, dbModel);

        return result;
    }

    public async Task<WorkOrder> BuildViewModel(Models.WorkOrder model)
    {
        var result = new WorkOrder
        {
            RegistrationType = model.RegistrationType,
            CropCycleId = model.CropCycleId,
            SectorId = model.SectorId,
            AssignedLeaderId = model.AssignedLeaderId,
            AssignedLeaderPersonId = model.AssignedLeaderPersonId,
            Created = model.Created,
            Date = model.Date,
            BoxId = model.BoxId,
            HarvestOrderId = model.HarvestOrderId,
            Open = model.Open,
            Started = model.Started,
            Stopped = model.Stopped
        };

        // Null objects are not serialized, so the database column keeps its initial value rather
        // than the JSON text null.
        if (model.SectorFeedback is not null)
        {
            var feedback = JsonSerializer.Serialize(model.SectorFeedback);
            if (feedback is not null)
            {
                result.SectorFeedback = feedback;
            }
        }

        if (model.Statistics is not null)
        {
            var stat = JsonSerializer.Serialize(model.Statistics);
            if (stat is not null)
            {
                result.Statistics = stat;
            }
        }

        // An empty break list is not stored. For example, Breaks with zero entries skips
        // serialization and the database Breaks keeps its initial value. On the way back,
        // BuildModel skips that column if it is null or empty.
        if (model.Breaks is not null && model.Breaks.Any())
        {
            var breaks = JsonSerializer.Serialize(model.Breaks);
            if (breaks is not null)
            {
                result.Breaks = breaks;
            }
        }

        SetDbProperties(result, model);

        return result;
    }
}
