/*
 * Converts error log entries between the SQLite row and the shared model by copying every property
 * inline in both directions. There are no JSON columns and no calls to the base helpers. The row
 * type derives from the model type, so each method is a flat field copy that also carries the sync
 * fields.
 */
using System.Threading.Tasks;
using FarmManagement.Core.ViewBuilder;

namespace FarmManagement.DbModels.Builder;

public class ErrorLogDbViewModelBuilder : DbBaseViewModelBuilder, IViewModelBuilder<ErrorLog, FarmManagement.Models.ErrorLog>
{
    /// <summary>
    /// A property added to ErrorLog must be added to both initializers, or it is dropped on
    /// conversion in that direction.
    /// </summary>
    public async Task<FarmManagement.Models.ErrorLog> BuildModel(ErrorLog dbModel)
    {
        return new FarmManagement.Models.ErrorLog
        {
            ChangedBy = dbModel.ChangedBy,
            Id = dbModel.Id,
            InnerMessage = dbModel.InnerMessage,
            InnerStackTrace = dbModel.InnerStackTrace,
            IsAdmin = dbModel.IsAdmin,
            IsDeleted = dbModel.IsDeleted,
            IsFieldManager = dbModel.IsFieldManager,
            IsHr = dbModel.IsHr,
            IsPickerTeamLeader = dbModel.IsPickerTeamLeader,
            IsWarehouseManager = dbModel.IsWarehouseManager,
            IsSynchronized = dbModel.IsSynchronized,
            Message = dbModel.Message,
            StackTrace = dbModel.StackTrace,
            Timestamp = dbModel.Timestamp,
            User = dbModel.User,
            VersionId = dbModel.VersionId,
            Time = dbModel.Time
        };
    }

    /// <summary>
    /// The Id assigned here also fills DatabaseId, the key of ErrorLogTable.
    /// </summary>
    public async Task<ErrorLog> BuildViewModel(FarmManagement.Models.ErrorLog model)
    {
        return new ErrorLog
        {
            ChangedBy = model.ChangedBy,
            Id = model.Id,
            InnerMessage = model.InnerMessage,
            InnerStackTrace = model.InnerStackTrace,
            IsAdmin = model.IsAdmin,
            IsDeleted = model.IsDeleted,
            IsFieldManager = model.IsFieldManager,
            IsHr = model.IsHr,
            IsPickerTeamLeader = model.IsPickerTeamLeader,
            IsWarehouseManager = model.IsWarehouseManager,
            IsSynchronized = model.IsSynchronized,
            Message = model.Message,
            StackTrace = model.StackTrace,
            Timestamp = model.Timestamp,
            User = model.User,
            VersionId = model.VersionId,
            Time = model.Time
        };
    }
}
