/*
 * Converts user session records in both directions: the base data service does the field mapping,
 * and each override then writes the same identifier onto the result.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using SQLite;
using FarmManagement.DbModels.Builder;
using FarmManagement.DbModels;
using FarmManagement.Models;
using AppDbModel = FarmManagement.DbModels;
using AppModel = FarmManagement.Models;
using FarmManagement.Service.Interfaces.Authentication;

namespace FarmManagement.LocalDb.Services
{
    public class UserSessionDataService : BasicDataService<AppDbModel.UserSession, AppModel.UserSession>, ISessionDataService
    {
        public UserSessionDataService(DatabaseConnection connection, SqlLiteViewModelBuilder viewModelBuilder)
            : base(connection, viewModelBuilder)
        {
        }

        public override async Task<AppModel.UserSession> GetModel(AppDbModel.UserSession dbModel)
        {
            var model = await base.GetModel(dbModel);
            // This must come after the base call so it replaces whatever Id the mapping produced;
            // GetDbModel uses the same literal.
            model.Id = AppModel.UserSession.SessionFixedId;
            return model;
        }

        public override async Task<AppDbModel.UserSession> GetDbModel(AppModel.UserSession model)
        {
            var dbModel = await base.GetDbModel(model);
            // Matches the literal in GetModel, so both forms of a session carry one key.
            dbModel.Id = AppModel.UserSession.SessionFixedId;
            return dbModel;
        }
    }
}
