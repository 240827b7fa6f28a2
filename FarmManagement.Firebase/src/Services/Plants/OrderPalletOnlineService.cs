/*
 * Pairs the app's order pallet model with its stored record type so pallets get a data service.
 * Reading, saving, mapping and the database location all come from the shared base service, since
 * nothing here is overridden.
 */
using FarmManagement.Core.ViewBuilder;
using FarmManagement.Firebase.DbModels;
using FarmManagement.Firebase.DbModels.Builder;
using FarmManagement.Firebase.DbModels.Plants;
using FarmManagement.Service.Interfaces.CloudDb.Plants;
using Models = FarmManagement.Models.Plants;

namespace FarmManagement.Firebase.Services.Plants
{
    public class OrderPalletOnlineService : BasicDataservice<OrderPallet, Models.Plants.OrderPallet>, IOrderPalletOnlineService
    {
        public OrderPalletOnlineService(FirebaseDatabaseConnection firebaseDatabaseClient,
            FirebaseViewModelBuilder firebaseViewModelBuilder)
            : base(firebaseDatabaseClient, firebaseViewModelBuilder)
        { }
    }
}
