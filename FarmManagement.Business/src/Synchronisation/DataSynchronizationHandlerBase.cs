/*
 * Walks a time range forward in batches, calling a subclass's SynchronizeData for each batch until
 * the current time is reached. The start comes from the caller, the session's last synchronized
 * time or the publish date, and network access is checked before every batch.
 */
using FarmManagement.Business.Data;
using FarmManagement.Business.Model;
using FarmManagement.Core;
using FarmManagement.Core.DotNetExtensions;
using FarmManagement.Models.Core;
using System.Threading.Tasks;

namespace FarmManagement.Business.Synchronisation;

public abstract class DataSynchronizationHandlerBase
{
    private readonly ApplicationViewState viewState;
    private readonly INetworkState networkState;

    protected DataSynchronizationHandlerBase(ApplicationViewState viewState, INetworkState networkState)
    {
        this.viewState = viewState;
        this.networkState = networkState;
    }

    /// <summary>
    /// A missing start falls back to the session time, then to the publish date. A given start
    /// moves back to an earlier session time if one is set.
    /// </summary>
    private DateTime EnsureStartDateSet(ref DateTime? from)
    {
        if (from == null || from == DateTime.MinValue)
        {
            from = viewState.Session.DataSychronizedTime;
            if (from == null || from == DateTime.MinValue)
            {
                from = Constants.AppPublishDate;
            }
        }
        else if (viewState.Session.DataSychronizedTime != DateTime.MinValue && viewState.Session.DataSychronizedTime < from)
        {
            from = viewState.Session.DataSychronizedTime;
        }

        // Field team leaders never reach back more than three days.
        if (viewState.IsFieldTeamLeaderOnly())
        {
            if (from.Value < DateTime.Now.AddDays(-3))
            {
                from = DateTime.Now.AddDays(-3);
            }
        }

        return from.Value;
    }

    public abstract Task<bool> SynchronizeData(CancellationToken cancellationToken, Action<string> actionCallback, DateTime start, DateTime end);


    internal async Task<DateTime> SynchronizeDataBatch(DateTime currentTime, CancellationToken cancellationToken, DateTime? from, Action<string,DateTime> callback, int batchDayCount = 20)
    {
        DateTime fromCursor = EnsureStartDateSet(ref from);
        // Begins 50 ms early so the first batch slightly overlaps the previous end.
        fromCursor = fromCursor.AddMilliseconds(-50);

        try
        {
            Action<string> actionCallback = (string msg) => callback(msg, fromCursor);

            while (fromCursor < currentTime)
            {
                if (!await networkState.HasInternet())
                {
                    throw new Core.Exceptions.NoInternetException();
                }
                // The batch ends at the earlier of currentTime and the cursor's end of day plus
                // batchDayCount days.
                var end = currentTime.Min(fromCursor.EndOfDay().AddDays(batchDayCount));
                await SynchronizeData(cancellationToken, actionCallback, fromCursor, end);
                
                fromCursor = end;
            }
            return currentTime;
        }
        catch (OperationCanceledException)
        {
            // Returns the interrupted batch's start so a later run can resume there; a missing
            // network or any other exception propagates instead.
            return fromCursor;
        }
    }


}
