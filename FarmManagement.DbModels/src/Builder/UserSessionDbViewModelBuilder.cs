/*
 * Converts user sessions between the local UserSession and Models.UserSession by copying twenty
 * properties in both directions, among them authentication tokens, tenant API settings, sync times
 * and version markers. Unlike the other builders, it calls neither SetSyncProperties nor
 * SetDbProperties. Instead, Id, IsDeleted, IsSynchronized, ChangedBy and Timestamp are copied
 * explicitly, so each initializer is the whole conversion.
 */
using FarmManagement.Core.ViewBuilder;

namespace FarmManagement.DbModels.Builder;

public class UserSessionDbViewModelBuilder : DbBaseViewModelBuilder,
    IViewModelBuilder<UserSession, Models.UserSession>
{
    public async Task<Models.UserSession> BuildModel(UserSession session)
    {
        // The object is returned straight from the initializer with no further steps. Any property
        // missing from this list therefore arrives at its default value on the Models.UserSession.
        return new Models.UserSession
        {
            AuthId = session.AuthId,
            AuthData = session.AuthData,
            AuthToken = session.AuthToken,
            ChangedBy = session.ChangedBy,
            DataSychronizedTime = session.DataSychronizedTime,
            ExpireTicks = session.ExpireTicks,
            Id = session.Id,
            IsDeleted = session.IsDeleted,
            IsSynchronized = session.IsSynchronized,
            LastSyncVersion = session.LastSyncVersion,
            OnlineRequiredVersion = session.OnlineRequiredVersion,
            RawPersonWorkSyncTime = session.RawPersonWorkSyncTime,
            RawRegistrationSyncTime = session.RawRegistrationSyncTime,
            RawWorkOrderSyncTime = session.RawWorkOrderSyncTime,
            RefreshToken = session.RefreshToken,
            SychronizedTime = session.SychronizedTime,
            TenantApiKey = session.TenantApiKey,
            TenantApiUrl = session.TenantApiUrl,
            TenantName = session.TenantName,
            Timestamp = session.Timestamp
        };
    }

    public async Task<UserSession> BuildViewModel(Models.UserSession session)
    {
        // Copies the same twenty properties as BuildModel, with Timestamp listed first. Since each
        // assignment is a plain copy, their order does not change the result.
        return new UserSession
        {
            Timestamp = session.Timestamp,
            AuthId = session.AuthId,
            AuthData = session.AuthData,
            AuthToken = session.AuthToken,
            ChangedBy = session.ChangedBy,
            DataSychronizedTime = session.DataSychronizedTime,
            ExpireTicks = session.ExpireTicks,
            Id = session.Id,
            IsDeleted = session.IsDeleted,
            IsSynchronized = session.IsSynchronized,
            LastSyncVersion = session.LastSyncVersion,
            OnlineRequiredVersion = session.OnlineRequiredVersion,
            RawPersonWorkSyncTime = session.RawPersonWorkSyncTime,
            RawRegistrationSyncTime = session.RawRegistrationSyncTime,
            RawWorkOrderSyncTime = session.RawWorkOrderSyncTime,
            RefreshToken = session.RefreshToken,
            SychronizedTime = session.SychronizedTime,
            TenantApiKey = session.TenantApiKey,
            TenantApiUrl = session.TenantApiUrl,
            TenantName = session.TenantName
        };
    }
}
