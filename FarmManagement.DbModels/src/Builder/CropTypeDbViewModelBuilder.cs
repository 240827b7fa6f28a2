/*
 * Converts crop types between the SQLite row and the shared model. It copies the name, default box
 * and sync fields inline and stores the variety list as JSON text. JSON errors in either direction
 * are caught and dropped, so a conversion still returns an object.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using FarmManagement.Core.ViewBuilder;
using FarmManagement.Models;

namespace FarmManagement.DbModels.Builder;

public class CropTypeDbViewModelBuilder : DbBaseViewModelBuilder, IViewModelBuilder<CropType, FarmManagement.Models.CropType>
{
    public async Task<FarmManagement.Models.CropType> BuildModel(CropType dbModel)
    {
        var result = new FarmManagement.Models.CropType
        {
            ChangedBy = dbModel.ChangedBy,
            DefaultBoxId = dbModel.DefaultBoxId,
            Id = dbModel.Id,
            IsDeleted = dbModel.IsDeleted,
            IsSynchronized = dbModel.IsSynchronized,
            Name = dbModel.Name,
            Timestamp = dbModel.Timestamp
        };
        // If the text cannot be parsed, the exception is swallowed and CropVarieties keeps
        // whatever the new model holds; SetSyncProperties still runs.
        if (!string.IsNullOrEmpty(dbModel.CropVarietiesJson))
        {
            try
            {
                result.CropVarieties = System.Text.Json.JsonSerializer.Deserialize<System.Collections.Generic.List<FarmManagement.Models.CropVariety>>(dbModel.CropVarietiesJson);
            }
            catch (Exception) { }
        }
        SetSyncProperties(result, dbModel);
        return result;
    }

    public async Task<CropType> BuildViewModel(FarmManagement.Models.CropType model)
    {
        var result = new CropType
        {
            ChangedBy = model.ChangedBy,
            DefaultBoxId = model.DefaultBoxId,
            Id = model.Id,
            IsDeleted = model.IsDeleted,
            IsSynchronized = model.IsSynchronized,
            Name = model.Name,
            Timestamp = model.Timestamp
        };
        // A null or empty list keeps the column's empty-string default, and a failed serialization
        // leaves that default as well.
        if (model.CropVarieties != null && model.CropVarieties.Count() > 0)
        {
            try
            {
                result.CropVarietiesJson = System.Text.Json.JsonSerializer.Serialize(model.CropVarieties);
            }
            catch (Exception) { }
        }
        // Copies the sync fields a second time, with the same values the initializer already set.
        SetDbProperties(result, model);
        return result;
    }
}
