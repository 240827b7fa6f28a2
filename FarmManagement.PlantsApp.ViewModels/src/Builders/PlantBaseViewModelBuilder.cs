/*
 * Shared copy helpers for the plant builders; each returns the instance it was given, typed as T,
 * so it can wrap an object initializer.
 */
using FarmManagement.Core.ViewBuilder;
using FarmManagement.Models;
using FarmManagement.Models.Plants;

namespace FarmManagement.PlantsApp.ViewModels.Builders;

public abstract class PlantBaseViewModelBuilder : BaseViewModelBuilder
{
    protected static T SetSyncProperties<T>(T result, CanBeSyncronized d) where T : CanBeSyncronized
    {
        // Copies the five sync fields; any other fields stay as the caller set them.
        result.Id = d.Id;
        result.IsDeleted = d.IsDeleted;
        result.IsSynchronized = d.IsSynchronized;
        result.Timestamp = d.Timestamp;
        result.ChangedBy = d.ChangedBy;
        return result;
    }

    protected static T SetStockAction<T>(T result, StockAction d) where T : StockAction
    {
        result.Action = d.Action;
        result.StockType = d.StockType;
        result.Date = d.Date;
        result.Amount = d.Amount;
        result.ByPersonId = d.ByPersonId;
        result.PlantSourceId = d.PlantSourceId;
        result.ReferenceType = d.ReferenceType;
        result.ReferenceId = d.ReferenceId;
        // Stock fields first, then the sync fields through the same helper.
        return SetSyncProperties(result, d);
    }
}
