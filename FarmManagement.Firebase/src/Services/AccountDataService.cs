/*
 * Keeps staff accounts under the "accounts" node and mirrors each saved account's role flags,
 * person id and app version into "security" under its AuthId. AfterSave and AfterDelete override
 * base-class hooks to keep that mirror in step.
 */
using Firebase.Database;
using Firebase.Database.Query;
using FarmManagement.Core.ViewBuilder;
using FarmManagement.Firebase.DbModels;
using FarmManagement.Firebase.DbModels.Builder;
using FarmManagement.Service.Interfaces.CloudDb;
using FarmManagement.Core;
using Microsoft.Extensions.DependencyInjection;

namespace FarmManagement.Firebase.Services;

/// <summary>
/// Firebase implementation of IAccountOnlineService
/// </summary>
public class AccountDataService : BasicDataservice<Account, Models.Account>, IAccountOnlineService
{
    public AccountDataService(FirebaseDatabaseConnection firebaseDatabaseClient,
        FirebaseViewModelBuilder firebaseViewModelBuilder) : base(firebaseDatabaseClient, firebaseViewModelBuilder)
    {
    }

    public async Task<Models.Account?> GetByAuthIdAsync(string authId)
    {
        // Filters by the AuthId child; if several accounts match, only the first is used.
        var accounts = await (await OpenDb())
            .OrderBy("AuthId").EqualTo(authId)
            .OnceAsync<Account>();

        // No match gives null; otherwise the stored record is turned into a Models.Account by
        // GetModel.
        return accounts.FirstOrDefault() == null
            ? null
            : await GetModel(accounts.FirstOrDefault()!.Object);
    }

    protected override async Task<ChildQuery> OpenDb(Models.Account? item = null)
    {
        return await firebaseDatabaseClient.OpenDb("accounts");
    }

    protected override async Task AfterSave(Account model)
    {
        // Keyed only by AuthId, so accounts sharing an AuthId share one security entry.
        var securityDb = await GetSecurityDb(model);
        var sec = new Security
        {
            Version = VersionNumberHelper.GetVersionText(),
            IsAdmin = model.IsAdmin,
            IsFieldManager = model.IsFieldManager,
            IsPickerTeamLeader = model.IsPickerTeamLeader,
            IsWarehouseManager = model.IsWarehouseManager,
            IsHr = model.IsHr,
            PersonId = model.PersonId
        };
        // PutAsync replaces the whole entry rather than merging fields.
        await securityDb.PutAsync(sec);
    }

    protected override async Task AfterDelete(Account model)
    {
        var securityDb = await GetSecurityDb(model);
        await securityDb.DeleteAsync();
    }

    private async Task<ChildQuery> GetSecurityDb(Account model)
    {
        return (await firebaseDatabaseClient.OpenDb("security")).Child(model.AuthId);
    }
}
