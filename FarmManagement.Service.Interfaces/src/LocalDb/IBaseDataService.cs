/*
 * Declares an asynchronous store contract for one model type constrained to CanBeSyncronized:
 * saving, lookup, synchronisation bookkeeping and removal of records before a given time.
 */
using FarmManagement.Models;

namespace FarmManagement.Service.Interfaces.LocalDb;

public interface IBaseDataService<T> where T : CanBeSyncronized
{
    Task<bool> Save(T model, bool sync = false);
    Task<bool> Save(IReadOnlyCollection<T> models, bool sync = false);
    Task<IEnumerable<T>> Get(bool includeDeleted = false);
    Task<T> Get(string Id);
    Task<T> GetFirstOrDefault();
    Task<long?> GetTimeStamp(string id);
    Task<IEnumerable<T>> GetUnSynchronised();
    Task<bool> Delete(T model);
    Task DestroyBefore(DateTime before);
}
