/*
 * Signs in with fixed credentials and reads the signed-in user's tenant record from a Firebase
 * Realtime Database. Setup stores the ID token in a field that the database client's token factory
 * returns on each request, so sign-in must finish before the read. A record is returned only when
 * its Id equals the username ignoring case; otherwise, or on any exception, Setup returns null.
 */
using Firebase.Auth;
using Firebase.Database;
using FarmManagement.Firebase.DbModels;
using FarmManagement.Models;
using FarmManagement.Models.Core;
using FarmManagement.Service.Interfaces.Authentication;
using System;
using System.Threading.Tasks;

namespace FarmManagement.Firebase.Auth
{
    public class FirebaseTenantSetupHandler : ITenantSetupService
    {
        /// <summary>
        /// Holds the most recent sign-in's ID token and is shared with GetLoginToken; each Setup
        /// call overwrites it.
        /// </summary>
        private string token;
        string firebaseDatabaseUrl = "https://tenants-db.example/";
        string webApiKey = "YOUR_FIREBASE_WEB_API_KEY";
        public FirebaseTenantSetupHandler()
        {
        }

        public async Task<TenantInformation> Setup(string username, string userToken)
        {
            var client = GetAuthClient();
            try
            {
                var userCredential = await client.SignInWithEmailAndPasswordAsync(username, userToken);
                if(userCredential != null && userCredential.User != null)
                {
                    token = userCredential.User.Credential.IdToken;

                    // The tenant record is keyed by the Firebase user uid.
                    TenantInformation tenantInformation = await GetDataClient().Child(userCredential.User.Info.Uid).OnceSingleAsync<TenantInformation>();
                    if (tenantInformation != null && username.Equals(tenantInformation.Id, StringComparison.OrdinalIgnoreCase))
                    {
                        return tenantInformation;
                    }
                }

            }
            catch(Exception) { }
            return null;
        }

        private FirebaseAuthClient GetAuthClient()
        {
            var config = new FirebaseAuthConfig()
            {
                ApiKey = webApiKey,
                AuthDomain = "localhost",
                Providers = new global::Firebase.Auth.Providers.FirebaseAuthProvider[] { new global::Firebase.Auth.Providers.EmailProvider() }
            };

            return new FirebaseAuthClient(config);
        }

        private FirebaseClient GetDataClient()
        {
            // A new client is created each call, and the token factory is invoked at request time
            // rather than captured here.
            var settings = new Newtonsoft.Json.JsonSerializerSettings();
            var firebaseOptions = new FirebaseOptions
            {
                AuthTokenAsyncFactory = () => GetLoginToken(),
                OfflineDatabaseFactory = null,
                JsonSerializerSettings = settings
            };

            return new FirebaseClient(firebaseDatabaseUrl, firebaseOptions);
        }
        private async Task<string> GetLoginToken()
        {
            return token;
        }
    }
}
