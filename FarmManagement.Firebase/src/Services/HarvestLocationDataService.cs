/*
 * Binds harvest locations to the database node "locations", using the DO alias to tell the stored
 * record apart from the app's HarvestLocation model.
 */
using Firebase.Database;
using Firebase.Database.Query;
using DO = FarmManagement.Firebase.DbModels;
using FarmManagement.Firebase.DbModels.Builder;
using FarmManagement.Models;
using FarmManagement.Service.Interfaces.CloudDb;

namespace FarmManagement.Firebase.Services;

public class HarvestLocationDataService : BasicDataservice<DO.HarvestLocation, HarvestLocation>, IHarvestLocationOnlineService
{
    public HarvestLocationDataService(
        FirebaseDatabaseConnection firebaseDatabaseClient,
        FirebaseViewModelBuilder viewModelBuilder) : base(
        firebaseDatabaseClient,
        viewModelBuilder)
    {
    }

    /// <summary>
    /// Here HarvestLocation means the app model, because of the imported namespace. The item is
    /// unused, so every location shares one node.
    /// </summary>
    protected override async Task<ChildQuery> OpenDb(HarvestLocation? item = null)
    { 
        return await firebaseDatabaseClient.OpenDb("locations");
    }
}
