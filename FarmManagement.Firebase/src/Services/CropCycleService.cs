/*
 * Binds crop cycles to the database node "CropCycles", pairing the stored record type with the
 * app's CropCycle model for the shared base service.
 */
using Firebase.Database;
using Firebase.Database.Query;
using FarmManagement.Firebase.DbModels;
using FarmManagement.Firebase.DbModels.Builder;
using FarmManagement.Models;
using FarmManagement.Service.Interfaces.CloudDb;

namespace FarmManagement.Firebase.Services;

public class CropCycleService : BasicDataservice<DbModels.CropCycle, Models.CropCycle>, ICropCycleOnlineService
{
    public CropCycleService(FirebaseDatabaseConnection firebaseDatabaseClient, FirebaseViewModelBuilder firebaseViewModelBuilder) : base(firebaseDatabaseClient, firebaseViewModelBuilder)
    {
    }

    /// <summary>
    /// The item argument is never used, so every crop cycle goes to this one collection.
    /// </summary>
    protected override async Task<ChildQuery> OpenDb(Models.CropCycle? item = null)
    {
        return await firebaseDatabaseClient.OpenDb("CropCycles");
    }
}
