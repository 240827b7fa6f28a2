/*
 * Points the generic BasicDataservice at the "sectorStatistics" node and maps
 * SectorStatisticsDbModel records to SectorStatistics models. Apart from its constructor, the
 * class adds only the OpenDb override. That override ignores its item argument, so every statistic
 * shares the same root node.
 */
using System;
using Firebase.Database;
using Firebase.Database.Query;
using FarmManagement.Firebase.DbModels;
using FarmManagement.Firebase.DbModels.Fruit;
using FarmManagement.Models;
using FarmManagement.Models.Core;
using FarmManagement.Service.Interfaces.CloudDb;
using System.Threading.Tasks;
using FarmManagement.Firebase.DbModels.Builder;

namespace FarmManagement.Firebase.Services
{
    public class SectorStatisticService : BasicDataservice<SectorStatisticsDbModel, SectorStatistics>, ISectorStatisticService
    {
        public SectorStatisticService(FirebaseDatabaseConnection firebaseDatabaseClient, ApplicationViewState applicationViewState, FirebaseViewModelBuilder viewModelBuilder) : base(firebaseDatabaseClient, viewModelBuilder)
        {
        }

        protected async override Task<ChildQuery> OpenDb(SectorStatistics item = null)
        {
            return await this.firebaseDatabaseClient.OpenDb("sectorStatistics");
        }
    }
}
