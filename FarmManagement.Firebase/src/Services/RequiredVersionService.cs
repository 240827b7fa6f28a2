/*
 * Fetches the string stored under the "requiredVersion" database node, but only when INetworkState
 * reports internet access. When offline, and when any exception is thrown while checking or
 * reading, it returns null, so callers cannot tell an offline device from a failed read.
 */
using System;
using System.Threading.Tasks;
using FarmManagement.Business.Interfaces;
using FarmManagement.Core;
using Firebase.Database;
using Firebase.Database.Query;

namespace FarmManagement.Firebase.Services
{
    public class RequiredVersionService : IOnlineVersionLoader
    {
        private readonly FirebaseDatabaseConnection firebaseDatabaseClient;
        private readonly INetworkState networkState;

        public RequiredVersionService(FirebaseDatabaseConnection firebaseDatabaseClient, INetworkState networkState)
        {
            this.firebaseDatabaseClient = firebaseDatabaseClient;
            this.networkState = networkState;
        }

        public async Task<ChildQuery> GetDbPath()
        {
            return await this.firebaseDatabaseClient.OpenDb("requiredVersion");
        }

        public async Task<string> GetOnlineRequiredVersion()
        {
            try
            {
                if (await this.networkState.HasInternet())
                {
                    var db = await this.GetDbPath();
                    // Reads the node once as a single string value.
                    return await db.OnceSingleAsync<string>();
                }
            }
            catch (Exception)
            {
                return null;
            }

            return null;
        }
    }
}
