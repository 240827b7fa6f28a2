/*
 * Wraps Firebase email and password authentication behind IAuthenticationService, building a new
 * FirebaseAuthClient for each call from the session's tenant API key. Login and
 * FormatForCurrentUser both fill an AuthenticationResponse: the first from the Firebase user, the
 * second from profile data already held in ApplicationViewState. Both report failures through the
 * response's Exception property instead of throwing. RefreshAuthentication reads the session
 * expiry and a stored refresh token to decide whether to exchange the token for new ones.
 * Session.TenantApiKey must be set before any call that reaches Firebase.
 */
using Firebase.Auth;
using Firebase.Auth.Requests;
using FarmManagement.Models;
using FarmManagement.Models.Authentication;
using FarmManagement.Models.Core;
using FarmManagement.Service.Interfaces.Authentication;
using System;
using System.Threading.Tasks;


namespace FarmManagement.Firebase.Auth
{
    public class FirebaseAuthenticationHandler : IAuthenticationService
    {
        private readonly ApplicationViewState applicationViewState;
        private readonly TokenHelper authenticationStore;

        public FirebaseAuthenticationHandler(
            ApplicationViewState applicationViewState,
            TokenHelper authenticationStore)
        {
            this.applicationViewState = applicationViewState;
            this.authenticationStore = authenticationStore;
        }

        public async Task<AuthenticationResponse> Login(string username, string password)
        {
            AuthenticationResponse response = new AuthenticationResponse();
            var client = GetAuthClient();
            try
            {
                var userCredential = await client.SignInWithEmailAndPasswordAsync(username, password);
                SetValues(response, userCredential.User);
            }
            catch (Exception ex)
            {
                // Sign-in errors are stored on the response, so callers must inspect Exception
                // rather than catch.
                response.Exception = ex;
            }
            return response;
        }

        /// <summary>
        /// Info fields are copied with null propagation, so a missing Info leaves the name, email
        /// and photo fields null.
        /// </summary>
        private void SetValues(AuthenticationResponse response, User user)
        {
            response.Email = user.Info?.Email;
            response.DisplayName = user.Info?.DisplayName;
            response.FirstName = user.Info?.FirstName;
            response.LastName = user.Info?.LastName;
            response.Photo = user.Info?.PhotoUrl;
            response.AuthId = user.Uid;
            response.RefreshToken = user.Credential.RefreshToken;
            response.AuthToken = user.Credential.IdToken;
        }

        /// <summary>
        /// Returns (refreshed, id token, refresh token, expires-in). A refresh is due when forced,
        /// when no expiry is recorded, or when the expiry is under one minute away. For example, an
        /// expiry 30 seconds after now is due. With no stored refresh token it returns (false, "",
        /// "", 0). When no refresh is due, or anything throws, it returns default, which is (false,
        /// null, null, 0).
        /// </summary>
        public async Task<(bool, string, string, int)> RefreshAuthentication(bool force = false)
        {
            try
            {
                // ExpireTicks is compared against UtcNow, so it must hold UTC ticks; zero is
                // handled separately as "never set".
                DateTime checkDateTime = new DateTime(applicationViewState.Session.ExpireTicks);
                if (force || applicationViewState.Session.ExpireTicks == 0 || checkDateTime < DateTime.UtcNow.AddMinutes(1))
                {
                    string refreshToken = authenticationStore.GetRefreshToken();
                    if (refreshToken != null)
                    {
                        RefreshTokenResponse tokenInformation = await new RefreshToken(GetAuthConfig()).ExecuteAsync(
                           new RefreshTokenRequest()
                           {
                               GrantType = "refresh_token",
                               RefreshToken = refreshToken
                           });
                        // ExpiresIn is passed through exactly as the token endpoint reports it.
                        return (true, tokenInformation.IdToken, tokenInformation.RefreshToken, tokenInformation.ExpiresIn);
                    }
                    return (false, string.Empty, string.Empty, 0);
                }
            }catch(Exception) { }
            return default;
        }

        /// <summary>
        /// Built on every call, so a change to Session.TenantApiKey takes effect on the next
        /// request.
        /// </summary>
        private FirebaseAuthConfig GetAuthConfig()
        {
            return new FirebaseAuthConfig()
            {
                ApiKey = applicationViewState.Session.TenantApiKey,
                AuthDomain = "localhost",
                Providers = new global::Firebase.Auth.Providers.FirebaseAuthProvider[] { new global::Firebase.Auth.Providers.EmailProvider() }
            };
        }

        private FirebaseAuthClient GetAuthClient()
        {

            var config = GetAuthConfig();
            return new FirebaseAuthClient(config);
        }

        /// <summary>
        /// Uses only state already loaded and never contacts Firebase. It returns an empty response
        /// when the session has no auth token, and it never sets AuthToken or RefreshToken.
        /// </summary>
        public  AuthenticationResponse FormatForCurrentUser()
        {
            AuthenticationResponse response = new AuthenticationResponse();
            if (applicationViewState?.Session?.AuthToken !=null)
            {
                try
                {
                    response.Email = applicationViewState?.CurrentUser.Email;
                    response.DisplayName = applicationViewState?.CurrentUserProfile.Name;
                    response.FirstName = applicationViewState?.CurrentUserProfile.FirstName;
                    response.LastName = applicationViewState?.CurrentUserProfile.LastName;
                    response.Photo = applicationViewState?.CurrentUserProfile.ProfilePicture;
                    response.AuthId = applicationViewState?.Session.AuthId;
                }
                catch (Exception ex)
                {
                    response.Exception = ex;
                }
            }
            return response;
        }

        /// <summary>
        /// Creates the account with a random GUID password that is not kept, so a password sign-in
        /// first needs ResetPassword. Returns the new uid and lets exceptions propagate.
        /// </summary>
        public async Task<string> CreateAccount(Person person)
        {
            var client = GetAuthClient();
            var result = await client.CreateUserWithEmailAndPasswordAsync(person.Email, Guid.NewGuid().ToString(), person.Name);
            return result.User.Uid;
        }

        public async Task ResetPassword(string email)
        {
            var client = GetAuthClient();
            await client.ResetEmailPasswordAsync(email);
        }
    }
}
