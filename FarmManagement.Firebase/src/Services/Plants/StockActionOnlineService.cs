/*
 * Stores stock actions by reusing the shared base service, which does all database access and
 * model conversion.
 */
using Firebase.Database.Query;
using FarmManagement.Core.ViewBuilder;
using FarmManagement.Firebase.DbModels.Builder;
using FarmManagement.Firebase.DbModels.Plants;
using FarmManagement.Service.Interfaces.CloudDb.Plants;

namespace FarmManagement.Firebase.Services.Plants
{
    /// <summary>
    /// The bare StockAction is the imported database record; Models.Plants.StockAction is the
    /// application model.
    /// </summary>
    public class StockActionOnlineService : BasicDataservice<StockAction, Models.Plants.StockAction>, IStockActionOnlineService
    {
        public StockActionOnlineService(FirebaseDatabaseConnection firebaseDatabaseClient, FirebaseViewModelBuilder firebaseViewModelBuilder)
            : base(firebaseDatabaseClient, firebaseViewModelBuilder)
        {
        }
    }
}
