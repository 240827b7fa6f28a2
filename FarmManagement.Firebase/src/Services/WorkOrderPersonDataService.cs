/*
 * Stores person-to-work-order assignments as a two-level tree under "workorderpersons": one child
 * per work order id, and one record per assignment beneath it. Scoped reads build the path for a
 * work order's child and pass it to the base service's get and change-tracking helpers. Saves go
 * through OpenDb, which picks the work order's child from the item being saved. The bulk read
 * walks the whole tree by hand and flattens both levels into one list.
 */
using System.Collections.Generic;
using System.Text.Json.Nodes;
using FarmManagement.Firebase.DbModels;
using FarmManagement.Core.ViewBuilder;
using FarmManagement.Firebase.DbModels.Fruit;
using FarmManagement.Firebase.DbModels.Builder;
using FarmManagement.Models;
using FarmManagement.Service.Interfaces.CloudDb;
using Models = FarmManagement.Models;
using Firebase.Database.Query;
using System.Threading.Tasks;

namespace FarmManagement.Firebase.Services
{
    public class WorkOrderPersonDataService : BasicDataservice<PersonWorkOrderDbModel, Models.PersonWorkOrder>, IWorkOrderPersonOnlineService
    {
        public WorkOrderPersonDataService(FirebaseDatabaseConnection firebaseDatabaseClient,
            FirebaseViewModelBuilder firebaseViewModelBuilder)
            : base(firebaseDatabaseClient, firebaseViewModelBuilder)
        { }

        public async Task<IEnumerable<Models.PersonWorkOrder>> GetChangesForWorkOrder(string workOrderId, DateTime? start = null, DateTime? end = null, bool force = false)
        {
            // When force is set, the window reaches back to the earliest possible time, so every
            // change up to end is requested. End and force are still passed on unchanged.
            if (force)
            {
                start = DateTime.MinValue;
            }
            ChildQuery path = await GetDbPath(workOrderId);
            return await DoGetChanges(path, start, end, force);
        }

        public async Task<Models.PersonWorkOrder> GetFirstOrDefaultForWorkOrder(string workOrderId)
        {
            ChildQuery path = await GetDbPath(workOrderId);
            return await DoGetFirstOrDefault(path);
        }

        public async Task<IEnumerable<Models.PersonWorkOrder>> GetForWorkOrder(string workOrderId)
        {
            ChildQuery path = await GetDbPath(workOrderId);
            return await DoGet(path);
        }

        public async Task<Models.PersonWorkOrder> GetForWorkOrder(string workOrderId, string personWorkOrderId)
        {
            ChildQuery path = await GetDbPath(workOrderId);
            return await DoGet(path, personWorkOrderId);
        }

        /// <summary>
        /// Passes true as Save's second argument; what that flag changes is decided in the base
        /// service.
        /// </summary>
        public async Task UpdateRaw(Models.PersonWorkOrder registration)
        {
            await Save(registration, true);
        }

        public async Task<IEnumerable<PersonWorkOrder>> GetRaw()
        {
            List<PersonWorkOrder> result = new List<PersonWorkOrder>();
            ChildQuery path = await GetRootDbPath();
            // Reads the raw JSON text so both key levels can be walked. An absent node comes back
            // as the literal text null; that case and an empty response are both skipped, which
            // gives an empty list.
            var json = await path.OnceAsJsonAsync();
            if (json != "null" && !string.IsNullOrEmpty(json))
            {
                JsonNode node = System.Text.Json.JsonSerializer.Deserialize<JsonNode>(json);
                if (node is not null)
                {
                    // The outer keys are the work order ids used by GetDbPath. Each value at both
                    // levels must be a JSON object, otherwise AsObject throws.
                    foreach (var workOrderEntry in node.AsObject())
                    {
                        foreach (var personWorkOrderEntry in workOrderEntry.Value.AsObject())
                        {
                            PersonWorkOrderDbModel dbModel = System.Text.Json.JsonSerializer.Deserialize<PersonWorkOrderDbModel>(personWorkOrderEntry.Value.AsObject());
                            // Records are converted one at a time, each awaited before the next,
                            // so the result follows the tree's order.
                            result.Add(await GetModel(dbModel));
                        }
                    }
                }
            }
            return result;
        }

        protected override async Task<ChildQuery> OpenDb(Models.PersonWorkOrder item = null)
        {
            ChildQuery path = await GetRootDbPath();
            // A save needs the item's WorkOrderId to land under the right work order. Without an
            // item, the root is returned, and that covers the whole tree.
            if (item is not null)
            {
                return path.Child(item.WorkOrderId);
            }
            return path;
        }

        /// <summary>
        /// Every scoped read goes through here, so the id passed in must match the WorkOrderId that
        /// OpenDb used when the records were saved.
        /// </summary>
        private async Task<ChildQuery> GetDbPath(string workOrderId)
        {
            ChildQuery path = await GetRootDbPath();
            return path.Child(workOrderId);
        }

        private async Task<ChildQuery> GetRootDbPath()
        {
            return await firebaseDatabaseClient.OpenDb("workorderpersons");
        }
    }
}
