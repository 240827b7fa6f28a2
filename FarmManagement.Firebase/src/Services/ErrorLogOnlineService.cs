/*
 * Binds error logs to the database node "errors", pairing the stored ErrorLog record with the
 * app's ErrorLog model so the shared base service can store them.
 */
using Firebase.Database;
using Firebase.Database.Query;
using FarmManagement.Firebase.DbModels;
using FarmManagement.Firebase.DbModels.Builder;
using FarmManagement.Models;
using FarmManagement.Service.Interfaces.CloudDb;

namespace FarmManagement.Firebase.Services;

public class ErrorLogOnlineService : BasicDataservice<Firebase.DbModels.ErrorLog, Models.ErrorLog>, IErrorLogOnlineService
{
    public ErrorLogOnlineService(
        FirebaseDatabaseConnection firebaseDatabaseClient,
        FirebaseViewModelBuilder viewModelBuilder) : base(
        firebaseDatabaseClient,
        viewModelBuilder)
    {
    }

    /// <summary>
    /// The item argument is ignored, so every error log entry goes under the same lowercase node.
    /// </summary>
    protected override async Task<ChildQuery> OpenDb(Models.ErrorLog? item = null)
    {
        return await firebaseDatabaseClient.OpenDb("errors");
    }
}
