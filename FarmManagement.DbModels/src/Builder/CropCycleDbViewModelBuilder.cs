/*
 * Converts crop cycles between the SQLite row and the shared model. It copies the crop, variety
 * and sector ids and the dates directly and carries the event list as a JSON text column. The sync
 * fields are copied last by the base helpers.
 */
using System.Linq;
using System.Threading.Tasks;
using FarmManagement.Core.ViewBuilder;
using FarmManagement.Models;

namespace FarmManagement.DbModels.Builder;

public class CropCycleDbViewModelBuilder : DbBaseViewModelBuilder, IViewModelBuilder<CropCycle, FarmManagement.Models.CropCycle>
{
    public async Task<FarmManagement.Models.CropCycle> BuildModel(CropCycle dbModel)
    {
        var result = new FarmManagement.Models.CropCycle
        {
            CropId = dbModel.CropId,
            SectorId = dbModel.SectorId,
            CropVarietyId = dbModel.CropVarietyId,
            EndDate = dbModel.EndDate,
            StartDate = dbModel.StartDate
        };
        // A null or empty EventsJson leaves Events as the new model sets it; otherwise the text is
        // read as a list of ICropEvent.
        if (!string.IsNullOrEmpty(dbModel.EventsJson))
        {
            result.Events = System.Text.Json.JsonSerializer.Deserialize<System.Collections.Generic.List<FarmManagement.Models.ICropEvent>>(dbModel.EventsJson);
        }
        SetSyncProperties(result, dbModel);
        return result;
    }

    public async Task<CropCycle> BuildViewModel(FarmManagement.Models.CropCycle model)
    {
        var result = new CropCycle
        {
            CropId = model.CropId,
            SectorId = model.SectorId,
            CropVarietyId = model.CropVarietyId,
            EndDate = model.EndDate,
            StartDate = model.StartDate
        };
        // A null list and an empty list both leave EventsJson null, so this method writes no []
        // text.
        if (model.Events != null && model.Events.Any())
        {
            result.EventsJson = System.Text.Json.JsonSerializer.Serialize(model.Events);
        }
        SetDbProperties(result, model);
        return result;
    }
}
