/*
 * Keeps work orders under a single "workorders" node and adds a bulk read. The bulk read fetches
 * every stored record in one request and converts each one to the app's work order model through
 * the base service's mapping.
 */
using System.Text.Json.Nodes;
using FarmManagement.Firebase.DbModels;
using FarmManagement.Core.ViewBuilder;
using FarmManagement.Firebase.DbModels.Fruit;
using FarmManagement.Firebase.DbModels.Builder;
using FarmManagement.Service.Interfaces.CloudDb;
using Models = FarmManagement.Models;
using Firebase.Database;
using Firebase.Database.Query;

namespace FarmManagement.Firebase.Services
{
    public class WorkOrderDataService : BasicDataservice<WorkOrderDbModel, Models.WorkOrder>, IWorkOrderOnlineService
    {
        public WorkOrderDataService(FirebaseDatabaseConnection firebaseDatabaseClient,
            FirebaseViewModelBuilder firebaseViewModelBuilder)
            : base(firebaseDatabaseClient, firebaseViewModelBuilder)
        { }

        /// <summary>
        /// The item argument is unused, so all work orders share one parent node.
        /// </summary>
        protected override async Task<ChildQuery> OpenDb(Models.WorkOrder item = null)
        {
            return await firebaseDatabaseClient.OpenDb("workorders");
        }

        public async Task<IEnumerable<Models.WorkOrder>> GetRaw()
        {
            FirebaseQuery path = await OpenDb();
            IReadOnlyCollection<FirebaseObject<WorkOrderDbModel>> workorders = await path
                .OnceAsync<WorkOrderDbModel>();
            // The conversions run concurrently, and Task.WhenAll returns the results in the same
            // order as the fetched records.
            return await Task.WhenAll(workorders.Select(async a => await GetModel(a.Object)));
        }
    }
}
