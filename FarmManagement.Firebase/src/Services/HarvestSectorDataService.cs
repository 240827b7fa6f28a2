/*
 * Reads harvest sectors from the "sectors" database node and turns them into app models.
 * BasicDataservice does the mapping through GetModel. This class fixes the node in OpenDb and adds
 * a lookup by location: the server filters the records, each record's key is copied into its Id,
 * and all matches are converted concurrently.
 */
using System;
using Firebase.Database;
using Firebase.Database.Query;
using FarmManagement.Firebase.DbModels;
using FarmManagement.Models;
using FarmManagement.Service.Interfaces.CloudDb;
using System.Threading.Tasks;
using System.Collections.Generic;
using FarmManagement.Firebase.DbModels.Builder;
using FarmManagement.Models.Core;
using System.Linq;

namespace FarmManagement.Firebase.Services
{
    public class HarvestSectorDataService : BasicDataservice<DbModels.HarvestSector, Models.HarvestSector>, IHarvestSectorOnlineService
    {
        private readonly FirebaseDatabaseConnection firebaseDatabaseClient;
  
        public HarvestSectorDataService(FirebaseDatabaseConnection firebaseDatabaseClient, FirebaseViewModelBuilder firebaseViewModelBuilder) : base(firebaseDatabaseClient, firebaseViewModelBuilder)
        {
            this.firebaseDatabaseClient = firebaseDatabaseClient;
        }

        protected async override Task<ChildQuery> OpenDb(Models.HarvestSector item = null)
        {
            return await this.firebaseDatabaseClient.OpenDb("sectors");
        }
        public async Task<IEnumerable<Models.HarvestSector>> GetByLocationId(string locationId)
        {
            var db = await this.OpenDb();
            // Firebase keeps only the children whose LocationId field equals locationId, and
            // OnceAsync returns each match together with its node key.
            var sectors = await db.OrderBy("LocationId").EqualTo(locationId).OnceAsync<DbModels.HarvestSector>();
            var modelTasks = sectors.Select(d => 
            {
                d.Object.Id = d.Key;
                return GetModel(d.Object);
            });
            
            // The results keep the query's order, and when nothing matches the result is an empty
            // array.
            return await Task.WhenAll(modelTasks);
        }
    }
}
