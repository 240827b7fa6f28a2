/*
 * Binds crop types to the database node "Crops", pairing the stored CropType record with the app's
 * CropType model for the shared base service.
 */
using Firebase.Database;
using Firebase.Database.Query;
using Microsoft.Extensions.Logging;
using FarmManagement.Firebase.DbModels;
using FarmManagement.Firebase.DbModels.Builder;
using FarmManagement.Models;
using FarmManagement.Service.Interfaces.CloudDb;

namespace FarmManagement.Firebase.Services;

public class CropService : BasicDataservice<DbModels.CropType, Models.CropType>, ICropOnlineService
{
    public CropService(FirebaseDatabaseConnection firebaseDatabaseClient, FirebaseViewModelBuilder viewModelBuilder) : base(firebaseDatabaseClient, viewModelBuilder)
    {
    }

    /// <summary>
    /// The node name differs from the model name, and every crop type shares it whatever item is
    /// passed.
    /// </summary>
    protected override async Task<ChildQuery> OpenDb(Models.CropType? item = null)
    {
        return await firebaseDatabaseClient.OpenDb("Crops");
    }
}
