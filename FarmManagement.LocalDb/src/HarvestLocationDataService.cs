/*
 * Harvest location data service built wholly on BasicDataService, overriding only AllowDelete,
 * which it sets to false.
 */
using HarvestLocationDataModel = FarmManagement.DbModels.HarvestLocation;
using FarmManagement.Models;
using FarmManagement.Service.Interfaces.LocalDb;

namespace FarmManagement.LocalDb.Services
{
    public class HarvestLocationDataService : BasicDataService<HarvestLocationDataModel, HarvestLocation>, IHarvestLocationDataService
    {
        public HarvestLocationDataService(DatabaseConnection connection) : base(connection)
        {
        }


        public override bool AllowDelete => false;
    }
}
