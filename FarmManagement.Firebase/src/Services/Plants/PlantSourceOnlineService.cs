/*
 * Connects the app's plant source model to its stored record type so plant sources have a data
 * service. All database access, mapping and path choice come from the shared base service, because
 * this class overrides nothing.
 */
using FarmManagement.Core.ViewBuilder;
using FarmManagement.Firebase.DbModels;
using FarmManagement.Firebase.DbModels.Builder;
using FarmManagement.Firebase.DbModels.Plants;
using FarmManagement.Service.Interfaces.CloudDb.Plants;
using Models = FarmManagement.Models.Plants;

namespace FarmManagement.Firebase.Services.Plants
{
    public class PlantSourceOnlineService : BasicDataservice<PlantSource, Models.Plants.PlantSource>, IPlantSourceOnlineService
    {
        public PlantSourceOnlineService(FirebaseDatabaseConnection firebaseDatabaseClient,
            FirebaseViewModelBuilder firebaseViewModelBuilder)
            : base(firebaseDatabaseClient, firebaseViewModelBuilder)
        { }
    }
}
