/*
 * Contracts for authentication: a handler for the app's login, refresh, log-off, account and
 * password-reset calls, the underlying service, session persistence and tenant setup.
 */
using FarmManagement.Models;
using FarmManagement.Models.Authentication;
using FarmManagement.Models.Core;

namespace FarmManagement.Service.Interfaces.Authentication;

public interface IAuthenticationHandler
{
    Task<string> CreateAccount(Person person);
    /// <summary>
    /// Reports only success, while the service's refresh below returns success together with the
    /// tokens and expiry time.
    /// </summary>
    Task<bool> RefreshAuthentication(bool force = false, bool saveSession = false);
    Task<AuthenticationResponse> Login(string userName, string userPassword, bool saveSession = false);
    Task<bool> LogOff();
    Task ResetPassword(string userName);
}

public interface IAuthenticationService
{
    Task<AuthenticationResponse> Login(string username, string password);
    Task<(bool IsSuccess, string AuthToken, string RefreshToken, int ExpireTime)> RefreshAuthentication(bool force = false);
    AuthenticationResponse FormatForCurrentUser();
    Task<string> CreateAccount(Person person);
    Task ResetPassword(string email);
}

public interface ISessionDataService
{
    Task<bool> Save(UserSession model, bool sync = false);
    Task<UserSession> GetFirstOrDefault();
}

public interface ITenantSetupService
{
    Task<TenantInformation> Setup(string username, string userToken);
}
