/*
 * Contract for asking asynchronously whether internet access is available.
 */
namespace FarmManagement.Core;

public interface INetworkState
{
    Task<bool> HasInternet();
}
