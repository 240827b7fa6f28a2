/*
 * Base for the local-database builders. It has two mirror helpers that copy the same five sync
 * fields between a SQLite row and a model: SetSyncProperties fills a model and SetDbProperties
 * fills a row.
 */
using FarmManagement.Core.ViewBuilder;

namespace FarmManagement.DbModels.Builder;

public abstract class DbBaseViewModelBuilder : BaseViewModelBuilder
{
    public void SetSyncProperties(FarmManagement.Models.CanBeSyncronized result, SyncLocalDbItem d)
    {
        result.Id = d.Id;
        result.IsDeleted = d.IsDeleted;
        result.IsSynchronized = d.IsSynchronized;
        result.Timestamp = d.Timestamp;
        result.ChangedBy = d.ChangedBy;
    }
    public void SetDbProperties(SyncLocalDbItem result, FarmManagement.Models.CanBeSyncronized d)
    {
        // Setting Id also sets the row's DatabaseId key.
        result.Id = d.Id;
        result.IsDeleted = d.IsDeleted;
        result.Timestamp = d.Timestamp;
        result.IsSynchronized = d.IsSynchronized;
        result.ChangedBy = d.ChangedBy;
    }
}
