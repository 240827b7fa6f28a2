using FarmManagement.Core.ViewBuilder;

namespace FarmManagement.DbModels.Builder;

public class UserSessionDbViewModelBuilder : DbBaseViewModelBuilder,
    IViewModelBuilder<UserSession, Models.UserSession>
{
    public async Task<Models.UserSession> BuildModel(UserSession account)
    {
        return new Models.UserSession
        {
            AuthId = account.AuthId,
            AuthData = account.AuthData,
            AuthToken = account.AuthToken,
            ChangedBy = account.ChangedBy,
            DataSychronizedTime = account.DataSychronizedTime,
            ExpireTicks = account.ExpireTicks,
            Id = account.Id,
            IsDeleted = account.IsDeleted,
            IsSynchronized = account.IsSynchronized,
            LastSyncVersion = account.LastSyncVersion,
            OnlineRequiredVersion = account.OnlineRequiredVersion,
            RawPersonWorkSyncTime = account.RawPersonWorkSyncTime,
            RawRegistrationSyncTime = account.RawRegistrationSyncTime,
            RawWorkOrderSyncTime = account.RawWorkOrderSyncTime,
            RefreshToken = account.RefreshToken,
            SychronizedTime = account.SychronizedTime,
            TenantApiKey = account.TenantApiKey,
            TenantApiUrl = account.TenantApiUrl,
            TenantName = account.TenantName,
            Timestamp = account.Timestamp
        };
    }

    public async Task<UserSession> BuildViewModel(Models.UserSession account)
    {
        return new UserSession
        {
            Timestamp = account.Timestamp,
            AuthId = account.AuthId,
            AuthData = account.AuthData,
            AuthToken = account.AuthToken,
            ChangedBy = account.ChangedBy,
            DataSychronizedTime = account.DataSychronizedTime,
            ExpireTicks = account.ExpireTicks,
            Id = account.Id,
            IsDeleted = account.IsDeleted,
            IsSynchronized = account.IsSynchronized,
            LastSyncVersion = account.LastSyncVersion,
            OnlineRequiredVersion = account.OnlineRequiredVersion,
            RawPersonWorkSyncTime = account.RawPersonWorkSyncTime,
            RawRegistrationSyncTime = account.RawRegistrationSyncTime,
            RawWorkOrderSyncTime = account.RawWorkOrderSyncTime,
            RefreshToken = account.RefreshToken,
            SychronizedTime = account.SychronizedTime,
            TenantApiKey = account.TenantApiKey,
            TenantApiUrl = account.TenantApiUrl,
            TenantName = account.TenantName
        };
    }
}
