/*
 * Contract for a disposable part that syncs data: sync runs with progress callbacks, upload-only,
 * preparation, busy checks and stopping.
 */
namespace FarmManagement.Business
{
    public interface IApplicationPartSynchronizationHandler : IDisposable
    {
        void StopAll();
        Task<DateTime?> SynchronizeData(DateTime currentTime, DateTime? startAt = null, Action<string, DateTime> callback = null);
        Task SynchronizeFullData(DateTime currentTime, Action<string> callback = null);
        bool IsBusy();
        Task PrepData();
        Task UploadDataOnly();
    }
}
