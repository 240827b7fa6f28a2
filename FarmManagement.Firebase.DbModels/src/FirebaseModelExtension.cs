/*
 * The model-to-record counterpart of SetToModel, copying the sync metadata onto a FirebaseModel.
 */
using FarmManagement.Models;

namespace FarmManagement.Firebase.DbModels;

public static class FirebaseModelExtension
{
    public static void LoadFromModel(this FirebaseModel @this, CanBeSyncronized syncModel)
    {
        @this.Id = syncModel.Id;
        // Assigned as is, with no type check, unlike the long check in SetToModel.
        @this.Timestamp = syncModel.Timestamp;
        @this.IsDeleted = syncModel.IsDeleted;
        @this.ChangedBy = syncModel.ChangedBy;
    }
}
