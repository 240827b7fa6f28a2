/*
 * Records exceptions as error logs in the local store and uploads them through the shared
 * synchronisation flow. Log builds an entry stamped with the current user's email and role flags
 * and saves it unsynchronised. A later push uploads it, and AfterUpload then deletes the local
 * copy. Large backlogs are collapsed by stack trace before upload, and GetNew returns an empty
 * list, so pulls bring nothing down.
 */
using FarmManagement.Business.Model;
using FarmManagement.Core.Language;
using FarmManagement.Models;
using FarmManagement.Models.Core;
using FarmManagement.Service.Interfaces.Authentication;
using FarmManagement.Service.Interfaces.CloudDb;
using FarmManagement.Service.Interfaces.LocalDb;

namespace FarmManagement.Business.Data;

public class ErrorLogHandler : BaseDataHandler<ErrorLog>
{
    private readonly ApplicationViewState viewState;
    private readonly IErrorLogDataService errorLogDataService;
    private readonly IErrorLogOnlineService errorLogOnlineService;

    public ErrorLogHandler(
        ApplicationViewState viewState,
        IErrorLogDataService errorLogDataService,
        IErrorLogOnlineService errorLogOnlineService,
        IAuthenticationHandler authenticationHandler
        ) : base(viewState, errorLogDataService, errorLogOnlineService, authenticationHandler, Strings.Word_Error)
    {
        this.viewState = viewState;
        this.errorLogDataService = errorLogDataService;
        this.errorLogOnlineService = errorLogOnlineService;
    }

    protected override async Task AfterUpload(ErrorLog data)
    {
        // Removing the record once it is uploaded keeps sent entries from piling up in the local
        // store.
        await this.errorLogDataService.Destroy(data);
    }

    public async Task<bool> Log(Exception ex)
    {
        try
        {
            var error = ErrorLog.Build(ex);

            if (this.viewState.CurrentUserProfile != null)
            {
                error.User = this.viewState.CurrentUserProfile!.Email;
            }
            // Role flags stay null when there is no current user.
            error.IsFieldManager = this.viewState.CurrentUser?.IsFieldManager;
            error.IsAdmin = this.viewState.CurrentUser?.IsAdmin;
            error.IsPickerTeamLeader = this.viewState.CurrentUser?.IsFieldTeamLeader;
            error.IsWarehouseManager = this.viewState.CurrentUser?.IsWarehouseManager;
            error.IsHr = this.viewState.CurrentUser?.IsHr;

            // Saved with sync false, so the entry waits for the next push; any failure here makes
            // Log return false instead of throwing.
            var result = await base.Save(error);
            return result.Response;
        }
        catch (Exception)
        {
            return false;
        }
    }

    public override async Task<IEnumerable<ErrorLog>> GetUnSynchronized()
    {
        var records = await base.GetUnSynchronized();
        // Above ten pending records, only the first record for each distinct stack trace is
        // returned for upload, and every record is saved as synchronised. For example, 12 records
        // with 3 stack traces upload 3, while the other 9 stay stored as synchronised and are
        // never sent.
        if (records.Count() > 10)
        {
            var response = records.DistinctBy(e => e.StackTrace);

            foreach (var r in records)
            {
                r.IsSynchronized = true;
            }

            await this.Save(records, true);

            return response;
        }

        return records;
    }

    public override async Task<BusinessLayerResponse<IEnumerable<ErrorLog>>> GetNew(DateTime start, DateTime end, string? childPath = null, bool force = false)
    {
        // A successful empty list means GetChangesFromCloud finds nothing, so error logs only flow
        // upward.
        return await Task.FromResult(new BusinessLayerResponse<IEnumerable<ErrorLog>>()
        {
            Response = new List<ErrorLog>()
        });
    }
}
