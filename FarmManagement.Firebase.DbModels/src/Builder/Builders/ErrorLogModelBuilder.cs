/*
 * Converts error log records both ways between the Firebase.DbModels.ErrorLog and
 * FarmManagement.Models.ErrorLog types by copying each property by name. Builders that use
 * SetToModel or LoadFromModel call it after copying, but this one sets Id and IsDeleted itself. A
 * field added to either type must therefore be added to both initializers by hand. Both methods
 * are marked async but never await, so they finish synchronously and return completed tasks.
 */
using FarmManagement.Core.ViewBuilder;
using System.Threading.Tasks;
using FarmManagement.Firebase.DbModels.Builder;
using FarmManagement.Models;

namespace FarmManagement.Firebase.DbModels.Builder.Builders
{
    public class ErrorLogModelBuilder : BaseViewModelBuilder, IViewModelBuilder<Firebase.DbModels.ErrorLog, FarmManagement.Models.ErrorLog>
    {
        public async Task<FarmManagement.Models.ErrorLog> BuildModel(Firebase.DbModels.ErrorLog model)
        {
            var result = new FarmManagement.Models.ErrorLog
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
                Message = model.Message,
                StackTrace = model.StackTrace,
                Time = model.Time,
                User = model.User,
                VersionId = model.VersionId,
            };

            // Timestamp is the one field not copied as is. It is set only when the stored value
            // matches long, so any other stored value, or null, leaves the result's Timestamp at
            // its default.
            if (model.Timestamp != null) {
                if (model.Timestamp is long timestamp)
                {
                    result.Timestamp = timestamp;
                }
            };

            return result;
        }

        public async Task<Firebase.DbModels.ErrorLog> BuildViewModel(FarmManagement.Models.ErrorLog model)
        {
            // The reverse direction assigns Timestamp straight across, with no type test.
            var result = new Firebase.DbModels.ErrorLog
            {
                Id = model.Id,
                ChangedBy = model.ChangedBy,
                InnerMessage = model.InnerMessage,
                InnerStackTrace = model.InnerStackTrace,
                IsAdmin = model.IsAdmin,
                IsDeleted = model.IsDeleted,
                IsFieldManager = model.IsFieldManager,
                IsHr = model.IsHr,
                IsPickerTeamLeader = model.IsPickerTeamLeader,
                IsWarehouseManager = model.IsWarehouseManager,
                Message = model.Message,
                StackTrace = model.StackTrace,
                Time = model.Time,
                Timestamp = model.Timestamp,
                User = model.User,
                VersionId = model.VersionId,
            };

            return result;
        }
    }
}
