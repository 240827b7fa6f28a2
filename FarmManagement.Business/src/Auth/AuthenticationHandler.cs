/*
 * Implements IAuthenticationHandler over IAuthenticationService. Tokens, the auth id and the user
 * name live in the shared ApplicationViewState.Session, and the last password is held in memory.
 * ReLogin reuses those credentials when a refresh succeeds without returning a token. Offline,
 * RefreshAuthentication falls back to the cached login. Sessions are saved locally only; Login and
 * RefreshAuthentication save only when saveSession is true.
 */
using FarmManagement.Core;
using FarmManagement.Models;
using FarmManagement.Models.Authentication;
using FarmManagement.Models.Core;
using FarmManagement.Service.Interfaces.Authentication;
using FarmManagement.Service.Interfaces.CloudDb;
using FarmManagement.Service.Interfaces.LocalDb;
using System.Text.Json;


namespace FarmManagement.Business.Auth
{
    public class AuthenticationHandler : IAuthenticationHandler
    {
        private readonly IAuthenticationService service;
        private readonly ApplicationViewState applicationViewState;
        private readonly ISessionDataService sessionDataService;
        private readonly INetworkState networkState;
        /// <summary>
        /// The password of the last login, kept in memory for ReLogin and never in the stored session.
        /// </summary>
        private string? password;

        public AuthenticationHandler(
            IAuthenticationService authenticationService,
            ApplicationViewState applicationViewState,
            ISessionDataService sessionDataService,
            INetworkState networkState)
        {
            this.service = authenticationService;
            this.applicationViewState = applicationViewState;
            this.sessionDataService = sessionDataService;
            this.networkState = networkState;
        }

        public bool HasAuthInformation()
        {
            return this.applicationViewState?.Session?.AuthToken != null;
        }

        public async Task<string> CreateAccount(Person person)
        {
            return await this.service.CreateAccount(person);
        }

        /// <summary>
        /// Online, the service is asked to refresh. A success with no token triggers ReLogin and
        /// returns whether it succeeded. A failure returns false, and otherwise the tokens and
        /// expiry are copied into the session. Offline, a signed-in user with a token keeps working
        /// and the call returns !force, so a forced refresh reports false. With no such user the
        /// call throws UnauthorizedAccessException.
        /// </summary>
        public async Task<bool> RefreshAuthentication(bool force = false, bool saveSession = false)
        {
            var hasInternet = await this.networkState.HasInternet();

            if (hasInternet)
            {
                var response = await this.service.RefreshAuthentication(force);

                if (response.IsSuccess && response.AuthToken == null)
                {
                    var reLoginResponse = await this.ReLogin();

                    if (!reLoginResponse.Ok)
                    {
                        return false;
                    }

                    return true;
                }

                if (!response.IsSuccess)
                {
                    return false;
                }

                // Expiry is stored as absolute UTC ticks; for example, an ExpireTime of 3600 gives
                // a moment one hour after now.
                this.applicationViewState.Session.ExpireTicks =
                    DateTime.UtcNow.AddSeconds(response.ExpireTime).Ticks;
                
                this.applicationViewState.Session.AuthToken = response.AuthToken;
                this.applicationViewState.Session.RefreshToken = response.RefreshToken;

                if (saveSession)
                {
                    await this.sessionDataService.Save(applicationViewState.Session, sync: false);
                }

                return true;
            }
            else
            {
                if (this.applicationViewState.CurrentUser != null && this.applicationViewState.Session.AuthToken != null)
                {
                    service.FormatForCurrentUser();
                    return !force;
                }

                throw new UnauthorizedAccessException("Not logged in and no internet connection available");
            }
        }

        /// <summary>
        /// Session must already exist, or a successful login throws. Only the user name is
        /// serialized into AuthData; the password goes to the password field for ReLogin.
        /// </summary>
        public async Task<AuthenticationResponse> Login(string userName, string userPassword, bool saveSession = false)
        {
            var response = await this.service.Login(userName, userPassword);

            if (response.Ok)
            {
                if (applicationViewState.Session == null)
                {
                    throw new UnauthorizedAccessException("no session available");
                }

                this.applicationViewState.Session.AuthToken = response.AuthToken;
                this.applicationViewState.Session.RefreshToken = response.RefreshToken;
                this.applicationViewState.Session.AuthId = response.AuthId;

                this.password = userPassword;
                this.applicationViewState.Session.AuthData = JsonSerializer.Serialize(new UserSessionAuthData()
                {
                    U = userName,
                });

                if (saveSession)
                {
                    await sessionDataService.Save(applicationViewState.Session, sync: false);
                }
            }

            return response;
        }

        /// <summary>
        /// Replays the last login with the user name from AuthData and the password field, which is
        /// null unless Login succeeded on this instance. It returns a fresh AuthenticationResponse
        /// without calling the service when offline, when AuthData is missing or when it
        /// deserializes to null. On success the session is saved regardless of any saveSession
        /// flag.
        /// </summary>
        public async Task<AuthenticationResponse> ReLogin()
        {
            if (!await networkState.HasInternet())
            {
                return new AuthenticationResponse();
            }

            if (this.applicationViewState.Session?.AuthData == null)
            {
                return new AuthenticationResponse();
            }

            var authData = JsonSerializer.Deserialize<UserSessionAuthData>(applicationViewState.Session.AuthData);

            if (authData != null)
            {
                var response = await this.service.Login(authData.U, this.password);

                if (response.Ok)
                {
                    this.applicationViewState.Session ??= new UserSession();

                    this.applicationViewState.Session.AuthToken = response.AuthToken;
                    this.applicationViewState.Session.RefreshToken = response.RefreshToken;
                    this.applicationViewState.Session.AuthId = response.AuthId;

                    await sessionDataService.Save(applicationViewState.Session, sync: false);
                }

                return response;
            }

            return new AuthenticationResponse();
        }

        /// <summary>
        /// Clears the tokens, auth id, auth data, current user and profile, then saves. Tenant
        /// settings are kept. Returns true whether or not a session existed.
        /// </summary>
        public async Task<bool> LogOff()
        {
            var authSession = this.applicationViewState.Session;

            if (authSession != null)
            {
                authSession.AuthToken = null;
                authSession.AuthId = null;
                authSession.AuthData = null;
                authSession.RefreshToken = null;

                this.applicationViewState.CurrentUser = null;
                this.applicationViewState.CurrentUserProfile = null;

                await this.sessionDataService.Save(applicationViewState.Session, sync: false);
            }

            return true;
        }

        public async Task ResetPassword(string userName)
        {
            await this.service.ResetPassword(userName);
        }
    }
}
