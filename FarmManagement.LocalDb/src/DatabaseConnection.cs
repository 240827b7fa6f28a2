using FarmManagement.Business.Interfaces;
using FarmManagement.Core;
using SQLite;

namespace FarmManagement.LocalDb.Services
{
    /// <summary>
    /// The SQLite database file named by EnvironmentSettings.DbName in the app's data directory.
    /// </summary>
    public class DatabaseConnection
    {
        public SQLiteAsyncConnection Connection { get; }

        public DatabaseConnection(IAppPreferences appPreferences)
        {
            var directory = appPreferences.DataDirectory();
            Directory.CreateDirectory(directory);
            Connection = new SQLiteAsyncConnection(Path.Combine(directory, EnvironmentSettings.DbName ?? "FarmManagement.db3"));
        }
    }
}
