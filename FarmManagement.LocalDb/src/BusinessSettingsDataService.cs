/*
 * Business settings data service with no logic of its own: storing, reading and mapping all come
 * from BasicDataService, built on the given database connection.
 */
using BusinessSettingsDataModel = FarmManagement.DbModels.BusinessSettings;
using FarmManagement.Service.Interfaces.LocalDb;
using FarmManagement.Models;

namespace FarmManagement.LocalDb.Services
{
    public class BusinessSettingsDataService : BasicDataService<BusinessSettingsDataModel, BusinessSettings>, IBusinessSettingsDataService
    {
        public BusinessSettingsDataService(DatabaseConnection connection) : base(connection)
        {
        }       
    }
}
