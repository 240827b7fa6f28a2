/*
 * Converts crop cycles between the Firebase record and Models.CropCycle. Scalar fields are copied
 * directly. The event list is kept in the record as one JSON string, and it is serialized or
 * deserialized only when there is something to convert.
 */
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using FarmManagement.Core.ViewBuilder;

namespace FarmManagement.Firebase.DbModels.Builder.Builders;

public class CropCycleDbModelBuilder : BaseViewModelBuilder, IViewModelBuilder<CropCycle, Models.CropCycle>
{
    public async Task<Models.CropCycle> BuildModel(CropCycle d)
    {
        var model = new Models.CropCycle
        {
            CropId = d.CropId,
            CropVarietyId = d.CropVarietyId,
            EndDate = d.EndDate.GetValueOrDefault(),
            PlantSourceId = d.PlantSourceId,
            SectorId = d.SectorId,
            StartDate = d.StartDate.GetValueOrDefault(),
        };
        d.SetToModel(model);

        // A null or empty string leaves model.Events as the constructor set it.
        if (!string.IsNullOrEmpty(d.EventsJson))
            model.Events = JsonSerializer.Deserialize<System.Collections.Generic.List<Models.ICropEvent>>(d.EventsJson);
        return model;
    }

    public async Task<CropCycle> BuildViewModel(Models.CropCycle d)
    {
        var model = new CropCycle
        {
            CropId = d.CropId,
            CropVarietyId = d.CropVarietyId,
            EndDate = d.EndDate,
            PlantSourceId = d.PlantSourceId,
            SectorId = d.SectorId,
            StartDate = d.StartDate
        };
        model.LoadFromModel(d);

        // When the events list is null or empty, EventsJson stays null, so no empty JSON array is
        // written.
        if (d.Events != null && d.Events.Any())
            model.EventsJson = JsonSerializer.Serialize(d.Events);
        return model;
    }
}
