/*
 * Binds business settings to the database node "business", pairing the stored settings record with
 * the app's model for the shared base service to handle.
 */
using Firebase.Database;
using Firebase.Database.Query;
using FarmManagement.Firebase.DbModels;
using FarmManagement.Firebase.DbModels.Builder;
using FarmManagement.Models;
using FarmManagement.Service.Interfaces.CloudDb;

namespace FarmManagement.Firebase.Services;

public class BusinessSettingsDataService : BasicDataservice<Firebase.DbModels.BusinessSettings, Models.BusinessSettings>, IBusinessSettingsOnlineService
{
    public BusinessSettingsDataService(
        FirebaseDatabaseConnection firebaseDatabaseClient,
        FirebaseViewModelBuilder firebaseViewModelBuilder) : base(
        firebaseDatabaseClient,
        firebaseViewModelBuilder)
    {
    }

    protected override async Task<ChildQuery> OpenDb(Models.BusinessSettings? item = null)
    {
        // The item is ignored, so all settings use one node. Node paths are case-sensitive, so
        // this lowercase name must match the stored path exactly.
        return await firebaseDatabaseClient.OpenDb("business");
    }
}
