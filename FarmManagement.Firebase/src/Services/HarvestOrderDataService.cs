/*
 * Stores harvest orders under the fixed "harvestorders" node, whatever item is passed to OpenDb,
 * and adds two reads to the base service. GetByActiveDate selects orders whose Day equals the
 * ActiveDate of the shared ApplicationViewState; GetRaw reads the whole node.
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
using System.Linq;
using System.Security.Cryptography;
using FarmManagement.Models.Core;

namespace FarmManagement.Firebase.Services
{
    public class HarvestOrderDataService : BasicDataservice<HarvestOrderDbModel, Models.HarvestOrder>, IHarvestOrderOnlineService
    {
        private readonly ApplicationViewState applicationViewState;

        public HarvestOrderDataService(FirebaseDatabaseConnection firebaseDatabaseClient, FirebaseViewModelBuilder firebaseViewModelBuilder, ApplicationViewState applicationViewState) : base(firebaseDatabaseClient, firebaseViewModelBuilder)
        {
            this.applicationViewState = applicationViewState;
        }

        public async Task<IReadOnlyCollection<HarvestOrder>> GetByActiveDate()
        {
            var db = await this.OpenDb();
            // Day must match ActiveDate exactly; soft-deleted orders are not filtered out here.
            var dailyOrder = await db.OrderBy("Day").EqualTo(this.applicationViewState.ActiveDate).OnceAsync<HarvestOrderDbModel>();

            return await Task.WhenAll(dailyOrder.Select(d => this.GetModel(d.Object)).ToArray());
        }

        protected async override Task<ChildQuery> OpenDb(HarvestOrder item = null)
        {
            return await firebaseDatabaseClient.OpenDb("harvestorders");
        }

        public async Task<IReadOnlyCollection<HarvestOrder>> GetRaw()
        {
            var db = await this.OpenDb();
            var data = await db.OnceAsync<HarvestOrderDbModel>();

            // Returns every record, soft-deleted ones included, each converted by GetModel.
            return await Task.WhenAll(data.Select(a => GetModel(a.Object)).ToList());
        }
    }
}
