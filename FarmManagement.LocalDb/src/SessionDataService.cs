using System;
using System.Threading.Tasks;
using UserSessionDataModel = FarmManagement.DbModels.UserSession;
using FarmManagement.Models;
using FarmManagement.Service.Interfaces.Authentication;
using FarmManagement.Service.Interfaces.LocalDb;
using SQLite;

namespace FarmManagement.LocalDb.Services
{
    /// <summary>
    /// Keeps at most one saved login session by forcing every record to the same id.
    /// </summary>
    public class SessionDataService : BasicDataService<UserSessionDataModel, UserSession>, ISessionDataService
    {
        public SessionDataService(DatabaseConnection connection) : base(connection)
        {
        }

        public override async Task<UserSession> GetModel(UserSessionDataModel dbModel)
        {
            UserSession result = await base.GetModel(dbModel);
            // Reading also forces the fixed id, so callers always see the id that saving uses.
            result.Id = UserSession.SessionFixedId;     //Lock id to a non changable value since another login session should replace this and not create a new
            return result;
        }

        public override async Task<UserSessionDataModel> GetDbModel(UserSession model)
        {
            UserSessionDataModel result = await base.GetDbModel(model);
            result.Id = UserSession.SessionFixedId;     //Lock id to a non changable value since another login session should replace this and not create a new
            return result;
        }
    }
}
