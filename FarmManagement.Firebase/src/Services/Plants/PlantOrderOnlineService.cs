/*
 * Gives plant orders a data service by pairing the app model with its stored record type. Since
 * nothing is overridden, the base service decides the database location and does all reading,
 * saving and mapping.
 */
using FarmManagement.Core.ViewBuilder;
using FarmManagement.Firebase.DbModels;
using FarmManagement.Firebase.DbModels.Builder;
using FarmManagement.Firebase.DbModels.Plants;
using FarmManagement.Service.Interfaces.CloudDb.Plants;
using Models = FarmManagement.Models.Plants;

namespace FarmManagement.Firebase.Services.Plants
{
    public class PlantOrderOnlineService : BasicDataservice<PlantOrder, Models.Plants.PlantOrder>, IPlantOrderOnlineService
    {
        public PlantOrderOnlineService(FirebaseDatabaseConnection firebaseDatabaseClient,
            FirebaseViewModelBuilder firebaseViewModelBuilder)
            : base(firebaseDatabaseClient, firebaseViewModelBuilder)
        { }
    }
}
