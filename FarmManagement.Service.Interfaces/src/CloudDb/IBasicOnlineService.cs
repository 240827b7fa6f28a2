/*
 * Generic cloud contract for syncable models: fetch changes within a time window and save one
 * model.
 */
using FarmManagement.Models;

namespace FarmManagement.Service.Interfaces.CloudDb;

public interface IBasicOnlineService<T> where T : CanBeSyncronized
{
    Task<IReadOnlyCollection<T>> GetChanges(DateTime start, DateTime? end = null, string? childPath = null, bool force = false);
    Task<T?> Save(T model, bool keepChangeDate = false);
}
