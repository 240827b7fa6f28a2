using FarmManagement.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Firebase.Database;
using Firebase.Database.Offline;
using Firebase.Database.Query;
using FarmManagement.Models.Core;
using FarmManagement.Service.Interfaces.LocalDb;

namespace FarmManagement.Firebase;

/// <summary>
/// Helper class for interacting with an online firebase database
/// </summary>
public class FirebaseDatabaseConnection
{

    private FirebaseClient firebaseClient;

    private readonly TokenHelper tokenHelper;
    private readonly Service.Interfaces.Authentication.IAuthenticationHandler authenticationHandler;
    private readonly Service.Interfaces.Authentication.ISessionDataService sessionDataService;
    private readonly ApplicationViewState applicationViewState;

    public FirebaseDatabaseConnection(TokenHelper tokenHelper, Service.Interfaces.Authentication.IAuthenticationHandler authenticationHandler, Service.Interfaces.Authentication.ISessionDataService sessionDataService, ApplicationViewState applicationViewState)
    {
        this.tokenHelper = tokenHelper;
        this.authenticationHandler = authenticationHandler;
        this.sessionDataService = sessionDataService;
        this.applicationViewState = applicationViewState;

    }

    /// <summary>
    /// Makes sure your authentication is up to date before database calls or similar
    /// </summary>
    internal async Task RefreshAuthentication()
    {
        var sessionRefreshed = await authenticationHandler.RefreshAuthentication(false);
        if (sessionRefreshed)
            await sessionDataService.Save(applicationViewState.Session);
    }


    private FirebaseClient GetClient()
    {
        if (firebaseClient == null)
        {
            var jsonSerializerSettings = new JsonSerializerSettings()
            {
                Error = delegate (object? serializer, Newtonsoft.Json.Serialization.ErrorEventArgs err)
                {
                    if (err.ErrorContext.Error.Message.Contains("DateTime"))
                    {
                        err.ErrorContext.Handled = true;
                    }
                }
            };

            var options = new FirebaseOptions
            {
                AuthTokenAsyncFactory = () => GetLoginToken(),
                OfflineDatabaseFactory = (t, s) => new OfflineDatabase(t, s),
                JsonSerializerSettings = jsonSerializerSettings
            };

            firebaseClient = new FirebaseClient(applicationViewState.Session?.TenantApiUrl, options);
        }

        return firebaseClient;
    }

    /// <summary>
    /// ID of the current user in firebase
    /// </summary>
    public string GetCurrentUserId()
    {
        if (applicationViewState == null || applicationViewState.Session == null)
            return "";


        return applicationViewState.CurrentUser.AuthId;
    }

    /// <summary>
    /// A token based on the logged in user in firebase. Can be null if this is creating something on the home page.
    /// </summary>
    private Task<string?> GetLoginToken()
    {
        if (applicationViewState == null || applicationViewState.Session == null)
            return Task.FromResult((string?)"");

        return Task.FromResult((string?)applicationViewState.Session.AuthToken);
    }
    /// <summary>
    /// Opens database so you can use it
    /// </summary>
    /// <param name="path">Path to object of database, example: "Person"</param>
    internal async Task<ChildQuery> OpenDb(string path)
    {
        await RefreshAuthentication();
        return GetClient().Child(path);
    }

}
