/*
 * Coordinates sign-up, login, token refresh, log-off and start-up checks around the shared
 * ApplicationViewState. Credential work goes to IAuthenticationHandler. The engine then saves the
 * shared Session through ISessionDataService. On login it also resolves the local Account and
 * Person records, pulling them from the cloud when they are missing locally. Session must exist
 * before Login and PreAuthorizationCheck run, and ApplyUserSession loads or creates it.
 * CreateAccount, RefreshAuthentication, Login and LogOff return failures in
 * BusinessLayerResponse.Error instead of throwing.
 */
using FarmManagement.Business.Data;
using FarmManagement.Business.Model;
using FarmManagement.Core;
using FarmManagement.Models;
using FarmManagement.Models.Authentication;
using FarmManagement.Models.Core;
using FarmManagement.Service.Interfaces.Authentication;
using FarmManagement.Service.Interfaces.CloudDb;


namespace FarmManagement.Business.Auth
{
    public class AuthenticationEngine
    {
        private readonly IAuthenticationHandler authenticationHandler;
        private readonly BusinessSettingsHandler businessSettingsHandler;
        private readonly ISessionDataService sessionDataService;
        private readonly ApplicationViewState applicationViewState;
        private readonly AccountDataHandler accountDataHandler;
        private readonly PersonDataHandler personDataHandler;
        private readonly IServerTimeService serverTimeHandler;
        private readonly INetworkState networkState;

        public AuthenticationEngine(
            IAuthenticationHandler authenticationHandler,
            BusinessSettingsHandler businessSettingsHandler,
            ISyncStateDataService syncStateDataService,
            ISessionDataService sessionDataService,
            ApplicationViewState applicationViewState,
            AccountDataHandler accountDataHandler,
            PersonDataHandler personDataHandler,
            IServerTimeService serverTimeHandler,
            INetworkState networkState)
        {
            this.authenticationHandler = authenticationHandler;
            this.businessSettingsHandler = businessSettingsHandler;
            this.sessionDataService = sessionDataService;
            this.applicationViewState = applicationViewState;
            this.accountDataHandler = accountDataHandler;
            this.personDataHandler = personDataHandler;
            this.serverTimeHandler = serverTimeHandler;
            this.networkState = networkState;
        }

        /// <summary>
        /// Creates the remote login for person, then records a local Account that links the
        /// returned auth id to person.Id and Email without cloud sync, then requests a password
        /// reset for person.Email. A failure at any step is returned in Error with Response null,
        /// and steps already done are not rolled back.
        /// </summary>
        public async Task<BusinessLayerResponse<string>> CreateAccount(Person person)
        {
            try
            {
                var authId = await authenticationHandler.CreateAccount(person);

                await accountDataHandler.Save(new Account
                {
                    AuthId = authId,
                    PersonId = person.Id,
                    Email = person.Email,
                }, sync: false);

                await authenticationHandler.ResetPassword(person.Email);

                return new BusinessLayerResponse<string>()
                {
                    Response = authId
                };
            }
            catch (Exception ex)
            {
                return new BusinessLayerResponse<string>()
                {
                    Error = ex
                };
            }
        }

        public bool HasAuthInformation()
        {
            return this.applicationViewState?.Session?.AuthToken != null;
        }

        /// <summary>
        /// The session is saved only when the handler reports success, so a failed refresh leaves
        /// the stored session as it was. Thrown exceptions come back in Error with Response false.
        /// These include the UnauthorizedAccessException that AuthenticationHandler raises when
        /// offline without a usable login.
        /// </summary>
        public async Task<BusinessLayerResponse<bool>> RefreshAuthentication(bool force = false)
        {
            try
            {
                var result = await this.authenticationHandler.RefreshAuthentication(force);

                if (result)
                {
                    await SaveSession();
                }

                return new BusinessLayerResponse<bool>()
                {
                    Response = result
                };
            }
            catch (Exception ex)
            {
                return new BusinessLayerResponse<bool>()
                {
                    Error = ex,
                };
            }
        }

        /// <summary>
        /// Returns the in-memory session. On the first call it loads the first stored session, or a
        /// new empty UserSession when storage has none. A newly created session is not saved here.
        /// </summary>
        public async Task<UserSession> ApplyUserSession()
        {
            if (this.applicationViewState.Session == null)
            {
                applicationViewState.Session = await sessionDataService.GetFirstOrDefault() ?? new UserSession();
                return this.applicationViewState.Session;
            }
            else
            {
                return this.applicationViewState.Session;
            }
        }

        /// <summary>
        /// After a successful handler login, CurrentUser and CurrentUserProfile are resolved before
        /// the session is saved. If account resolution throws, the save is skipped and the
        /// exception is returned in Error with Response null.
        /// </summary>
        public async Task<BusinessLayerResponse<AuthenticationResponse>> Login(string userName, string userPassword)
        {
            try
            {
                var response = await authenticationHandler.Login(userName, userPassword);

                if (response.Ok)
                {
                    // Check if account exists
                    await EnsureAccountAndPersonExists(response);
                    await SaveSession();
                }

                return new BusinessLayerResponse<AuthenticationResponse>()
                {
                    Response = response
                };
            }
            catch (Exception ex)
            {
                return new BusinessLayerResponse<AuthenticationResponse>()
                {
                    Error = ex,
                };
            }
        }

        /// <summary>
        /// Does nothing when the session has no AuthId. Otherwise it looks the account up locally.
        /// On a miss it pulls account changes from the cloud, from Session.SychronizedTime to one
        /// day after now, and retries once. A second miss throws UnauthorizedAccessException, which
        /// Login turns into an error response.
        /// </summary>
        private async Task EnsureAccountAndPersonExists(AuthenticationResponse response)
        {
            if (!string.IsNullOrEmpty(this.applicationViewState.Session.AuthId))
            {
                var accountBLResponse = await accountDataHandler.GetByAuthId(this.applicationViewState.Session.AuthId);

                if (accountBLResponse.Response == null)
                {
                    // check online
                    var cancellationTokenSource = new CancellationTokenSource();

                    await accountDataHandler.GetChangesFromCloud(cancellationTokenSource.Token, this.applicationViewState.Session.SychronizedTime, DateTime.Now.AddDays(1), null, null);
                    accountBLResponse = await accountDataHandler.GetByAuthId(this.applicationViewState.Session.AuthId);

                    if (accountBLResponse.Response == null)
                    {
                        throw new UnauthorizedAccessException("Account does not exist");
                    }
                }

                // CurrentUser is set before the profile is loaded, so it stays set even if
                // LoadAccountPerson throws.
                this.applicationViewState.CurrentUser = accountBLResponse.Response;

                await LoadAccountPerson(accountBLResponse.Response, response);
            }
        }

        /// <summary>
        /// An account with no PersonId gets a new Person. Otherwise the local Person is used.
        /// Failing that, the Person is pulled from the cloud over the same time window as the
        /// account lookup. A new Person is built from the login response only when both reads fail.
        /// A local read with Success false counts the same as a missing record.
        /// </summary>
        private async Task LoadAccountPerson(Account account, AuthenticationResponse response)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            Person currentPerson = null;

            if (string.IsNullOrEmpty(account.PersonId))
            {
                currentPerson = await CreateNewPersonForAuthResponse(account, response);
            }
            else
            {
                var currentPersonBLResponse = await personDataHandler.Get(account.PersonId);

                if (!currentPersonBLResponse.Success || currentPersonBLResponse.Response == null)
                {
                    await personDataHandler.GetChangesFromCloud(
                        cancellationTokenSource.Token,
                        this.applicationViewState.Session.SychronizedTime,
                        DateTime.Now.AddDays(1),
                        null, null);

                    currentPersonBLResponse = await personDataHandler.Get(account.PersonId);

                    if (!currentPersonBLResponse.Success || currentPersonBLResponse.Response == null)
                    {
                        currentPerson = await CreateNewPersonForAuthResponse(account, response);
                    }
                    else
                    {
                        currentPerson = currentPersonBLResponse.Response;
                    }
                }
                else
                {
                    currentPerson = currentPersonBLResponse.Response;
                }
            }

            this.applicationViewState.CurrentUserProfile = currentPerson;
        }

        /// <summary>
        /// The Person is saved before the Account so the account links to currentPerson.Id as it
        /// stands after that save. Both saves skip cloud sync. The account's Email is overwritten
        /// with the Email from the login response.
        /// </summary>
        private async Task<Person> CreateNewPersonForAuthResponse(Account account, AuthenticationResponse response)
        {
            var currentPerson = new Person()
            {
                Email = response.Email,
                FirstName = response.FirstName,
                LastName = response.LastName
            };

            await personDataHandler.Save(currentPerson, sync: false);

            account.Email = response.Email;
            account.PersonId = currentPerson.Id;

            await accountDataHandler.Save(account, sync: false);

            return currentPerson;
        }

        /// <summary>
        /// Response carries the handler's result; when the handler throws, Response stays false and
        /// Error holds the exception.
        /// </summary>
        public async Task<BusinessLayerResponse<bool>> LogOff()
        {
            try
            {
                return new BusinessLayerResponse<bool>()
                {
                    Response = await this.authenticationHandler.LogOff()
                };
            }
            catch (Exception ex)
            {
                return new BusinessLayerResponse<bool>()
                {
                    Error = ex,
                };
            }
        }

        /// <summary>
        /// Saves the shared session locally only; RefreshAuthentication and Login call it after
        /// success.
        /// </summary>
        internal async Task SaveSession()
        {
            await sessionDataService.Save(applicationViewState.Session, sync: false);
        }

        public async Task ResetPassword(string userName)
        {
            await this.authenticationHandler.ResetPassword(userName);
        }

        /// <summary>
        /// Clears credentials and tenant connection data but keeps the session object, TenantName
        /// and RefreshToken. Setting SychronizedTime to DateTime.MinValue makes the cloud lookups
        /// in this class, which start from that time, cover every record. Does nothing when there
        /// is no session.
        /// </summary>
        public async Task ResetSession()
        {
            if (this.applicationViewState.Session != null)
            {
                this.applicationViewState.Session.AuthData = null;
                this.applicationViewState.Session.AuthToken = null;
                this.applicationViewState.Session.AuthId = null;
                this.applicationViewState.Session.TenantApiUrl = null;
                this.applicationViewState.Session.TenantApiKey = null;

                this.applicationViewState.Session.SychronizedTime = DateTime.MinValue;

                await sessionDataService.Save(applicationViewState.Session, sync: false);
            }
        }

        /// <summary>
        /// Classifies the stored session at start-up. With an AuthId, the result is Ok when both
        /// the account and business settings exist locally. It is SettingsSyncRequired when the
        /// settings are missing and AccountSyncRequired when the account is missing. An empty
        /// AuthId falls through to AuthenticationFailed without a refresh attempt.
        /// </summary>
        internal async Task<PreAuthorizationCheckResponse> PreAuthorizationCheck()
        {
            try
            {
                if (!string.IsNullOrEmpty(this.applicationViewState.Session.AuthId))
                {
                    var accountResponse = await this.accountDataHandler.GetByAuthId(this.applicationViewState.Session.AuthId);

                    if (accountResponse.Response != null)
                    {
                        var businessSettingsResult = await this.businessSettingsHandler.GetFirstOrDefault();

                        if (businessSettingsResult.Response == null)
                        {
                            return PreAuthorizationCheckResponse.SettingsSyncRequired;
                        }

                        return PreAuthorizationCheckResponse.Ok;
                    }
                    else
                    {
                        return PreAuthorizationCheckResponse.AccountSyncRequired;
                    }
                }
            }
            catch (Exception ex)
            {
                _ = ex;

                // Any exception in the local checks, including one from a null Session, leads to a
                // token refresh. Success maps to Ok, and an UnauthorizedAccessException from the
                // refresh maps to NoInternet. Anything else ends as AuthenticationFailed.
                var result = await RefreshAuthentication();

                if (result.Response)
                {
                    return PreAuthorizationCheckResponse.Ok;
                }
                else if (result.Error != null && result.Error is UnauthorizedAccessException)
                {
                    return PreAuthorizationCheckResponse.NoInternet;
                }
            }

            return PreAuthorizationCheckResponse.AuthenticationFailed;
        }
    }

    /// <summary>
    /// Values returned by PreAuthorizationCheck: Ok, or which step failed or which local data is
    /// missing.
    /// </summary>
    public enum PreAuthorizationCheckResponse
    {
        AccountSyncRequired,
        AuthenticationFailed,
        NoInternet,
        Ok,
        SettingsSyncRequired,
    }
}
