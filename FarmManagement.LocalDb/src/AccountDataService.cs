/*
 * Looks up stored accounts by auth id, by person id, or by the picker team leader flag, using
 * inherited queries that skip soft-deleted rows.
 */
using FarmManagement.DbModels.Builder;
using FarmManagement.Models;
using FarmManagement.Service.Interfaces.LocalDb;

namespace FarmManagement.LocalDb.Services
{
    public class AccountDataService : BasicDataService<DbModels.Account, Account>, IAccountDataService
    {
        public AccountDataService(DatabaseConnection connection, SqlLiteViewModelBuilder viewModelBuilder)
            : base(connection, viewModelBuilder)
        {
        }

        public async Task<Account?> GetByAuthIdAsync(string authId)
        {
            // Returns null when no non-deleted row matches. With several matches, the first row
            // the table returns wins.
            return await GetFirstOrDefault(a => a.AuthId == authId);
        }

        public async Task<Account?> GetByPersonId(string personId)
        {
            return await GetFirstOrDefault(a => a.PersonId == personId);
        }

        public async Task<IEnumerable<Account>> GetPickerTeamLeaders()
        {
            return await GetByPredicate(a => a.IsPickerTeamLeader);
        }
    }
}
