/*
 * Contract for fetching the server's current time, which may return null.
 */
namespace FarmManagement.Core;

public interface IServerTimeService
{
    Task<DateTime?> GetServerTime();
}
