/*
 * Pairs the app's business relation model with its stored record type. Nothing is overridden, so
 * the shared base service supplies the database location and all reading, saving and mapping for
 * relations.
 */
using FarmManagement.Core.ViewBuilder;
using FarmManagement.Firebase.DbModels;
using FarmManagement.Firebase.DbModels.Builder;
using FarmManagement.Firebase.DbModels.Plants;
using FarmManagement.Service.Interfaces.CloudDb.Plants;
using Models = FarmManagement.Models.Plants;

namespace FarmManagement.Firebase.Services.Plants
{
    public class RelationOnlineService : BasicDataservice<Relation, Models.Plants.Relation>, IRelationOnlineService
    {
        public RelationOnlineService(FirebaseDatabaseConnection firebaseDatabaseClient,
            FirebaseViewModelBuilder firebaseViewModelBuilder)
            : base(firebaseDatabaseClient, firebaseViewModelBuilder)
        { }
    }
}
