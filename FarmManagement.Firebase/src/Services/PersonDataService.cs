/*
 * Stores and reads person records under the "persons" node of the database. All queries, saves and
 * mapping to the app's person model come from the shared base service; this class only supplies
 * where the records live.
 */
using System.Text.Json.Nodes;
using Firebase.Database.Query;
using FarmManagement.Core.ViewBuilder;
using FarmManagement.Firebase.DbModels;
using FarmManagement.Firebase.DbModels.Builder;
using FarmManagement.Service.Interfaces.CloudDb;

namespace FarmManagement.Firebase.Services
{
    public class PersonDataService : BasicDataservice<Person, Models.Person>, IPersonOnlineService
    {
        public PersonDataService(FirebaseDatabaseConnection firebaseDatabaseClient,
            FirebaseViewModelBuilder viewModelBuilder)
            : base(firebaseDatabaseClient, viewModelBuilder) { }

        /// <summary>
        /// The item argument is ignored, so reads and writes for every person resolve to the same
        /// parent node.
        /// </summary>
        protected override async Task<ChildQuery> OpenDb(Models.Person item = null)
        {
            return await firebaseDatabaseClient.OpenDb("persons");
        }
    }
}
