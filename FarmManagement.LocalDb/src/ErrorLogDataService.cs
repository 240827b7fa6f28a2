/*
 * Error log data service that allows deletes and turns off the base class cache; all reading,
 * writing and mapping come from BasicDataService.
 */
using ErrorLogDataModel = FarmManagement.DbModels.ErrorLog;
using FarmManagement.Models;
using FarmManagement.Service.Interfaces.LocalDb;

namespace FarmManagement.LocalDb.Services
{
    public class ErrorLogDataService : BasicDataService<ErrorLogDataModel, ErrorLog>, IErrorLogDataService
    {
        public ErrorLogDataService(DatabaseConnection connection) : base(connection)
        {
        }

        public override bool AllowDelete => true;

        public override bool EnableCache => false;
    }
}
