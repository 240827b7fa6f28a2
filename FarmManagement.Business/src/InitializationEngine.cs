/*
 * Drives application startup: a one-time update check, restoring the stored session, checking
 * tenant and credentials, pulling accounts or settings missing locally, and loading the signed-in
 * account and person into the shared ApplicationViewState. Initialize reports progress through a
 * callback and maps each outcome to an InitializationResponse. On authorization failures it
 * refreshes authentication and retries itself at most once. Likely connection errors fall back to
 * local data so startup can continue offline.
 */
using FarmManagement.Business.Auth;
using FarmManagement.Business.Data;
using FarmManagement.Business.Interfaces;
using FarmManagement.Core;
using FarmManagement.Core.Language;
using FarmManagement.Models;
using FarmManagement.Models.Core;
using System;
using System.Threading.Tasks;

namespace FarmManagement.Business
{
    public class InitializationEngine
    {
        private readonly AuthenticationEngine authenticationEngine;
        private readonly BusinessSettingsHandler businessSettingsHandler;
        private readonly AccountDataHandler accountDataHandler;
        private readonly PersonDataHandler personDataHandler;
        private readonly ApplicationViewState applicationViewState;
        private readonly SynchronizationEngine synchronizationEngine;
        private readonly IUpdateHandler updateHandler;
        private readonly IPopupHandler popupHandler;
        private readonly IOnlineVersionLoader versionLoader;
        private readonly INotificationCenter notificationCenter;
        /// <summary>
        /// Static, so the update check runs at most once per process even though each scope creates
        /// its own engine.
        /// </summary>
        private static bool HasCheckedForUpdate = false;

        public InitializationEngine(AuthenticationEngine authenticationEngine
,BusinessSettingsHandler businessSettingsHandler
,AccountDataHandler accountDataHandler
,PersonDataHandler personDataHandler
,ApplicationViewState applicationViewState
,SynchronizationEngine synchronizationEngine
,IUpdateHandler updateHandler
,IPopupHandler popupHandler
,IOnlineVersionLoader versionLoader
,INotificationCenter notificationCenter)
        {
            this.authenticationEngine = authenticationEngine;
            this.businessSettingsHandler = businessSettingsHandler;
            this.accountDataHandler = accountDataHandler;
            this.personDataHandler = personDataHandler;
            this.applicationViewState = applicationViewState;
            this.synchronizationEngine = synchronizationEngine;
            this.updateHandler = updateHandler;
            this.popupHandler = popupHandler;
            this.versionLoader = versionLoader;
            this.notificationCenter = notificationCenter;
        }

        public async Task<bool> CheckAndUpdate()
        {
            if (HasCheckedForUpdate) return false;
            try
            {
                // Set before the check, so a check that throws still counts as done and later
                // calls return false at once.
                HasCheckedForUpdate = true;
                // True whenever an update was found, whether or not the user chose to install it;
                // exceptions are swallowed and give false.
                if (await updateHandler.CheckForUpdate())
                {
                    bool shouldUpdate = await popupHandler.QuestionPopup(Strings.DownloadUpdateQuestion);
                    if (shouldUpdate)
                    {
                        await updateHandler.Update();
                    }
                    HasCheckedForUpdate = true;
                    return true;
                }
            }
            catch (Exception)
            { }
            return false;
        }

        /// <summary>
        /// The callback receives localized status text and must not be null, or the first status
        /// call throws and the general catch returns Error.
        /// </summary>
        public async Task<InitializationResponse> Initialize(bool login, Action<string> callback, bool retry = false)
        {
            try
            {
                await authenticationEngine.ApplyUserSession();
                // A null session and an empty tenant key both mean the app has not been set up.
                if (string.IsNullOrEmpty(applicationViewState.Session?.TenantApiKey))
                {
                    return InitializationResponse.SetupRequired;
                }

                callback.Invoke(Strings.VerifyLogin);
                if (!authenticationEngine.HasAuthInformation())
                {
                    return InitializationResponse.Unauthorized;
                }

                callback.Invoke(Strings.Authorizing);
                var preAuthStateCheck = await authenticationEngine.PreAuthorizationCheck();
                // Accounts are pulled before ApplyAuthenticationState because
                // EnsureAccountAndApplicationState throws when no local account matches the
                // session's AuthId.
                if (preAuthStateCheck == PreAuthorizationCheckResponse.AccountSyncRequired)
                {
                    callback.Invoke(Strings.Loading_CheckingAccounts);
                    await synchronizationEngine.SyncAccountsNoState();
                }

                bool authenticationStateSucces = await ApplyAuthenticationState();
                // Settings are pulled only after the account and person loaded successfully.
                if (authenticationStateSucces && preAuthStateCheck == PreAuthorizationCheckResponse.SettingsSyncRequired)
                {
                    callback.Invoke(Strings.Loading_CheckingAccounts);
                    await synchronizationEngine.SyncSettingsNoState();
                }
                if (authenticationStateSucces)
                {
                    return InitializationResponse.Ok;
                }
                if (!authenticationStateSucces)
                {
                    // Trace: the first pass fails, RetryInit refreshes authentication and calls
                    // Initialize with retry true; a second failure returns Unauthorized, so at
                    // most one retry happens.
                    if (!retry)
                    {
                        return await RetryInit(login, callback);
                    }

                    return InitializationResponse.Unauthorized;
                }
                return InitializationResponse.Unauthorized;
            }
            catch (OnlineDataException e)
            {
                if (string.IsNullOrEmpty(applicationViewState.Session.AuthToken))
                {
                    return InitializationResponse.Unauthorized;
                }
                // On a likely connection failure the session and account are rebuilt from local
                // data and startup reports Ok; an exception thrown in this catch block escapes
                // Initialize.
                if (e.PossibleBadConnection)
                {
                    await authenticationEngine.ApplyUserSession();
                    callback.Invoke(Strings.Authorizing);
                    await this.EnsureAccountAndApplicationState();
                    return InitializationResponse.Ok;
                }
                return InitializationResponse.Error;
            }
            catch (UnauthorizedAccessException)
            {
                // Thrown, among others, when the account has no person or the person cannot be
                // loaded.
                if (!retry)
                {
                    return await RetryInit(login, callback);
                }
                return InitializationResponse.Unauthorized;
            }
            catch (Exception)
            {
                // Includes the InvalidOperationException for a missing local account.
                return InitializationResponse.Error;
            }
        }

        /// <summary>
        /// Account and settings present gives Ok, account without settings gives
        /// SettingsSyncRequired, no account gives AccountSyncRequired, and an empty AuthId gives
        /// AuthenticationFailed.
        /// </summary>
        internal async Task<PreAuthorizationCheckResponse> PreAuthorizationCheck()
        {
            try
            {
                if (!string.IsNullOrEmpty(applicationViewState.Session.AuthId))
                {

                    if ((await accountDataHandler.GetByAuthId(applicationViewState.Session.AuthId)).Response != null)
                    {
                        if ((await this.businessSettingsHandler.GetFirstOrDefault()).Response == null)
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
            catch (Exception e)
            {
                _ = e;
                // Any lookup error, including a null session, triggers an authentication refresh;
                // a successful refresh gives Ok without repeating the lookups.
                var refreshResponse = await authenticationEngine.RefreshAuthentication(false);
                if (refreshResponse.Response)
                {
                    return PreAuthorizationCheckResponse.Ok;
                }
                else
                {
                    // Only an UnauthorizedAccessException from the refresh gives NoInternet; other
                    // failures fall through to AuthenticationFailed.
                    if (refreshResponse.Error != null && refreshResponse.Error is UnauthorizedAccessException)
                        return PreAuthorizationCheckResponse.NoInternet;
                }
            }
            return PreAuthorizationCheckResponse.AuthenticationFailed;
        }

        private async Task<bool> ApplyAuthenticationState()
        {
            await authenticationEngine.ApplyUserSession();
            await EnsureAccountAndApplicationState();
            // Success needs both a current user and an auth token; with an empty AuthId no account
            // is loaded and CurrentUser keeps its previous value.
            return applicationViewState.CurrentUser != null && applicationViewState.Session.AuthToken != null;
        }

        private async Task<InitializationResponse> RetryInit(bool login, Action<string> callback)
        {
            var refreshResponse = await authenticationEngine.RefreshAuthentication(false);
            // A null refresh response counts as a failed refresh.
            if (refreshResponse != null && refreshResponse.Response)
            {
                return await Initialize(login, callback, true);
            }
            return InitializationResponse.Unauthorized;
        }

        public async Task TimedSynchronize()
        {
            try
            {
                // Skips the run when one is already in progress and swallows every error, so a
                // failed run never reaches the caller.
                if (!synchronizationEngine.IsBusy())
                    await synchronizationEngine.StartSyncNoCallback();
            }
            catch (Exception)
            { }
        }

        private async Task EnsureAccountAndApplicationState()
        {
            if (!string.IsNullOrEmpty(applicationViewState.Session.AuthId))
            {
                var account = await accountDataHandler.GetByAuthId(applicationViewState.Session.AuthId);
                // Initialize reports this as Error; an empty AuthId skips the lookup entirely.
                if (account.Response == null) throw new InvalidOperationException("Account does not exist");
                await this.SetAccountAndPersonToViewState(account.Response);
            }
        }

        private async Task SetAccountAndPersonToViewState(Account account)
        {
            if (string.IsNullOrEmpty(account.PersonId))
            {
                throw new UnauthorizedAccessException("Person does not exist on the account");
            }
            var person = await personDataHandler.Get(account.PersonId);
            if (!person.Success || person.Response == null)
            {
                throw new UnauthorizedAccessException("Person does not exist");
            }
            // Both fields are written only after the person was found, so they are never
            // half-updated; the UnauthorizedAccessExceptions above make Initialize retry once.
            applicationViewState.CurrentUser = account;
            applicationViewState.CurrentUserProfile = person.Response;
        }

        public async Task SaveSession()
        {
            await authenticationEngine.SaveSession();
        }

        public void StopSynchronization()
        {
            synchronizationEngine.StopAll();
        }
    }
}
