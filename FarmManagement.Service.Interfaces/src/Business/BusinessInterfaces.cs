/*
 * Small contracts for the data directory, named device preferences with a default, and the online
 * required version.
 */
namespace FarmManagement.Business.Interfaces;

public interface IAppPreferences
{
    string DataDirectory();
}

public interface IDevicePreferenceHandler
{
    string Get(string name, string defaultValue = null);
    void Set(string name, string value);
}

public interface IOnlineVersionLoader
{
    Task<string> GetOnlineRequiredVersion();
}
