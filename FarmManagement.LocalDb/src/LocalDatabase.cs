using FarmManagement.Models;
using SQLite;

namespace FarmManagement.LocalDb.Services
{
    /// <summary>
    /// One table of the local database; the table is created on first use.
    /// </summary>
    public class LocalDatabase<T> where T : CanBeSyncronized, new()
    {
        private readonly DatabaseConnection connection;

        public LocalDatabase(DatabaseConnection connection)
        {
            this.connection = connection;
        }

        public Task<AsyncTableQuery<T>> Table() => Table<T>();

        public async Task<AsyncTableQuery<TTable>> Table<TTable>() where TTable : new()
        {
            await connection.Connection.CreateTableAsync<TTable>();
            return connection.Connection.Table<TTable>();
        }

        /// <summary>
        /// Writes the rows, marked synchronized or not by sync, replacing rows with the same key.
        /// </summary>
        public async Task<int> CreateOrReplaceAll(List<T> items, bool sync)
        {
            await connection.Connection.CreateTableAsync<T>();
            foreach (var item in items)
                item.IsSynchronized = sync;
            return await connection.Connection.InsertAllAsync(items, "OR REPLACE");
        }
    }
}
