/*
 * Gets the current time from the Firebase server. It writes a ServerTimeStamp to
 * serverTimeOffset/time and reads the stored value back as Unix milliseconds. It returns null when
 * offline or when any step throws.
 */
using System;
using System.Threading.Tasks;
using FarmManagement.Core;
using FarmManagement.Firebase.DbModels;
using Firebase.Database;
using Firebase.Database.Query;

namespace FarmManagement.Firebase.Services
{
    public class ServerTimeService : IServerTimeService
    {
        private readonly INetworkState networkState;
        private readonly FirebaseDatabaseConnection firebaseDatabaseClient;

        private const string timePath = "serverTimeOffset";//firebase path

        public ServerTimeService(INetworkState networkState, FirebaseDatabaseConnection firebaseDatabaseClient)
        {
            this.networkState = networkState;
            this.firebaseDatabaseClient = firebaseDatabaseClient;
        }

        protected async virtual Task<ChildQuery> OpenDb()
        {
            return (await firebaseDatabaseClient.OpenDb(ServerTimeService.timePath)).Child("time");
        }

        public async Task<DateTime?> GetServerTime()
        {
            try
            {
                if (await this.networkState.HasInternet())
                {
                    var db = await OpenDb();
                    // The write has to come before the read so that the read returns the timestamp
                    // just stored rather than an older one.
                    await db.PutAsync(new ServerTimeStamp());
                    var timeStamp = await db.OnceSingleAsync<long>();

                    // The value counts milliseconds since the Unix epoch, so 0 becomes 1970-01-01
                    // 00:00 UTC and 1000 becomes one second later.
                    return DateTimeOffset.FromUnixTimeMilliseconds(timeStamp).UtcDateTime;
                }
            }
            catch (Exception)
            {

            }
            return null;
        }
    }
}
