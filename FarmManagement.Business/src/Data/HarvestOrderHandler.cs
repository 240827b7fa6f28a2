/*
 * Harvest orders are read from local storage with deleted ones filtered out, and exchanged with
 * the server during synchronisation. Every public read wraps its result, or any exception it
 * catches, in a BusinessLayerResponse instead of throwing. Synchronize first saves server changes
 * for a date range locally with sync set, then sends each locally unsynchronised order through
 * Upload. SynchronizeRaw instead fetches a raw list from the online service and saves it batch by
 * batch through SynchronisationBatchHelper. The online service feeds only the two sync paths;
 * every read goes to the local data service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FarmManagement.Business.Helpers;
using FarmManagement.Business.Model;
using FarmManagement.Core;
using FarmManagement.Core.Language;
using FarmManagement.Models;
using FarmManagement.Models.Core;
using FarmManagement.Service.Interfaces.CloudDb;
using FarmManagement.Service.Interfaces.LocalDb;

namespace FarmManagement.Business.Data;

[Obsolete("will be deleted at next update")]
public partial class HarvestOrderHandler
{
    /// <summary>
    /// Online service, used only for fetching server changes and the raw list.
    /// </summary>
    private readonly IHarvestOrderOnlineService service;
    private readonly IHarvestOrderDataService harvestOrderDataService;
    private readonly ApplicationViewState applicationViewState;
    private readonly AccessControl accessControl;

     public HarvestOrderHandler(IHarvestOrderOnlineService service, IHarvestOrderDataService harvestOrderDataService,
         ApplicationViewState applicationViewState, AccessControl accessControl)
    {
       this.service = service;
        this.harvestOrderDataService = harvestOrderDataService;
        this.applicationViewState = applicationViewState;
        this.accessControl = accessControl;
    }


    public async Task<BusinessLayerResponse<IEnumerable<HarvestOrder>>> Get()
    {
        try
        {
            // Where is deferred, so the Open filter runs when the caller enumerates Response, not
            // inside this try.
            var all = await harvestOrderDataService.Get(false);
            return new BusinessLayerResponse<IEnumerable<HarvestOrder>>
            {
                Response =  all.Where(o => o.State == OrderState.Open),
            };
        }
        catch (Exception e)
        {
            return new BusinessLayerResponse<IEnumerable<HarvestOrder>>
            {
                Error = e,
            };
        }
    }
    /// <summary>
    /// Open orders are always kept and Deleted ones only when includeDeleted is true; any other
    /// state is dropped either way, so a day with one Open and one Deleted order yields one order
    /// by default and two with the flag.
    /// </summary>
    public async Task<BusinessLayerResponse<IEnumerable<HarvestOrder>>> Get(DateTime day, bool includeDeleted = false)
    {
        try
        {
            var all = await harvestOrderDataService.Get(day, includeDeleted);
            return new BusinessLayerResponse<IEnumerable<HarvestOrder>>
            {
                Response =  all.Where(o => o.State == OrderState.Open || (includeDeleted && o.State == OrderState.Deleted)),
            };
        }
        catch (Exception e)
        {
            return new BusinessLayerResponse<IEnumerable<HarvestOrder>>
            {
                Error = e,
            };
        }
    }
    
    
    public async Task<BusinessLayerResponse<HarvestOrder>> Get(string harvestOrderId)
    {
        try
        {
            var harvestOrder = await harvestOrderDataService.Get(harvestOrderId);
            // Returns null both for an unknown id and for a deleted order, so callers cannot tell
            // the two apart.
            if (harvestOrder != null &&  harvestOrder.State == OrderState.Deleted)
                harvestOrder = null;
            
            return new BusinessLayerResponse<HarvestOrder>
            {
                Response =  harvestOrder,
            };
        }
        catch (Exception e)
        {
            return new BusinessLayerResponse<HarvestOrder>
            {
                Error = e,
            };
        }
    }

    
    internal async Task<BusinessLayerResponse<IReadOnlyCollection<HarvestOrder>>> GetNew(DateTime start,
        DateTime end)
    {
        try
        {
            var data = await service.GetChanges(start, end);
            return new BusinessLayerResponse<IReadOnlyCollection<HarvestOrder>>
            {
                Response = data.ToList(),
            };
        }
        catch (OnlineDataException)
        {
            // OnlineDataException is rethrown so it escapes the sync run, while every other
            // failure becomes an Error response.
            throw;
        }
        catch (Exception e)
        {
            return new BusinessLayerResponse<IReadOnlyCollection<HarvestOrder>>
            {
                Error = e,
            };
        }
    }

    internal async Task<IEnumerable<HarvestOrder>> GetUnSynchronized()
    {
        return await harvestOrderDataService.GetUnSynchronised();
    }

 
    
    internal async Task<bool> Synchronize(CancellationToken cancellationToken, Action<string> actionCallback, DateTime start,
        DateTime end)
    {
        var hasData = false;

        var onlineChanges = await GetNew(start, end); // update from server
        // Short-circuiting means Response is only read when the fetch succeeded; a failed download
        // is skipped and the upload step still runs.
        if (onlineChanges.Success && onlineChanges.Response.Any())
        {
            hasData = true;
            actionCallback(Strings.Sync_HarvestOrdersChanges);
            // Cancellation is checked after the progress message but before anything is written
            // locally.
            cancellationToken.ThrowIfCancellationRequested();
            await harvestOrderDataService.Save(onlineChanges.Response, sync: true);
        }

        // upload orders 
        var unSynchronized = await GetUnSynchronized();
        if (unSynchronized.Any())
        {
            hasData = true;
            actionCallback(string.Format(Strings.Sync_UploadingHarvestOrdersChangesFormat, unSynchronized.Count()));
            foreach (var order in unSynchronized)
            {
                // Checked before each upload, so orders already sent stay sent when the run is
                // cancelled partway.
                cancellationToken.ThrowIfCancellationRequested();
                await Upload(order);
            }
        }

        // True when either server changes arrived or local orders were uploaded; false only when
        // both steps had nothing to do.
        return hasData;
    }
    
    internal async Task<bool> SynchronizeRaw(CancellationToken cancellationToken, Action<string> actionCallback)
    {
        var list = await service.GetRaw();
        // Appends the harvest-order sync text to each progress message the batch helper reports.
        var messageProcess = (string s) => actionCallback(s + " " + Strings.Sync_HarvestOrdersChanges);
        
        var result =  await SynchronisationBatchHelper.ProcessBatch<HarvestOrder>(list, (d) =>
        {
        }, messageProcess, async(batch) =>
        {
            // Checked once per batch, so batches already saved remain saved on cancellation.
            cancellationToken.ThrowIfCancellationRequested();
            var success = await harvestOrderDataService.Save(batch, sync:true);
            return new BusinessLayerResponse<bool>
            {
                Response = success,
            };
        }, applicationViewState.Session.RawRegistrationSyncTime);
        return result;
        
    }


    internal async Task DestroyBefore(DateTime before)
    {
        await harvestOrderDataService.DestroyBefore(before);
    }
}
