/*
 * Binds box types to the database node "Boxes", pairing the stored record type with the app's
 * BoxType model so the shared base service can read, write and convert them.
 */
using Firebase.Database;
using Firebase.Database.Query;
using Microsoft.Extensions.Logging;
using FarmManagement.Firebase.DbModels;
using FarmManagement.Firebase.DbModels.Builder;
using FarmManagement.Models;
using FarmManagement.Service.Interfaces.CloudDb;

namespace FarmManagement.Firebase.Services;

public class BoxDataService : BasicDataservice<DbModels.BoxType, Models.BoxType>, IBoxOnlineService
{
    public BoxDataService(
        FirebaseDatabaseConnection firebaseDatabaseClient,
        FirebaseViewModelBuilder firebaseViewModelBuilder) : base(
        firebaseDatabaseClient,
        firebaseViewModelBuilder)
    {
    }

    /// <summary>
    /// The item argument is never used, so every box lives under the same node.
    /// </summary>
    protected override async Task<ChildQuery> OpenDb(Models.BoxType? item = null)
    {
        return await firebaseDatabaseClient.OpenDb("Boxes");
    }
}
