/*
 * Reports internet availability by sending a GET to a probe URL and treating any completed
 * response as online. The URL comes from the FARMMANAGEMENT_CONNECTIVITY_URL environment variable
 * when set. The file also declares the ColorTheme enum that UseTheme switches on.
 */
using FarmManagement.Business;
using FarmManagement.Core;
using FarmManagement.Core.DotNetExtensions;
namespace FarmManagement.MauiShared
{
    public class NetworkState : INetworkState
    {
        const string connectivityCheckUrl = "https://connectivity-check.example/";

        public async Task<bool> HasInternet()
        {
            return await NetworkState.CheckForInternetConnection();
        }
        private static async Task<bool> CheckForInternetConnection(int timeoutMs = 1000)
        {
            try
            {
                var url = Environment.GetEnvironmentVariable("FARMMANAGEMENT_CONNECTIVITY_URL") ?? connectivityCheckUrl;

                using var http = new HttpClient() { BaseAddress = new Uri(url), Timeout = TimeSpan.FromMilliseconds(timeoutMs) };

                var getTask = http.GetAsync("/");

                // Any status code, including errors such as 500, counts as online; only an
                // exception such as a timeout or DNS failure returns false. The one-second limit
                // applies through HttpClient.Timeout, and the request is also wrapped in RunFor.
                using var response = await getTask.RunFor(TimeSpan.FromMilliseconds(timeoutMs));

                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }
    }

    public enum ColorTheme
    {
        blue, green
    }
}
