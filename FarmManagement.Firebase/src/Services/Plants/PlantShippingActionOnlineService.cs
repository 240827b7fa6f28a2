/*
 * Links the app's plant shipping action model to its stored record type. The shared base service
 * handles every query, save and conversion, and, with nothing overridden here, also the node where
 * shipping actions are kept.
 */
using FarmManagement.Core.ViewBuilder;
using FarmManagement.Firebase.DbModels;
using FarmManagement.Firebase.DbModels.Builder;
using FarmManagement.Firebase.DbModels.Plants;
using FarmManagement.Service.Interfaces.CloudDb.Plants;
using Models = FarmManagement.Models.Plants;

namespace FarmManagement.Firebase.Services.Plants
{
    public class PlantShippingActionOnlineService : BasicDataservice<PlantShippingAction, Models.Plants.PlantShippingAction>, IPlantShippingActionOnlineService
    {
        public PlantShippingActionOnlineService(FirebaseDatabaseConnection firebaseDatabaseClient,
            FirebaseViewModelBuilder firebaseViewModelBuilder)
            : base(firebaseDatabaseClient, firebaseViewModelBuilder)
        { }
    }
}
