/*
 * Wraps a local store and an online service for one synchronisable entity type. Local reads and
 * writes come back as BusinessLayerResponse values that hold either a result or the caught
 * exception. SyncChanges pushes first: PushChangesToCloud sends each unsynchronised item through
 * Upload, which saves online, retries once after an authentication refresh, then writes the
 * returned item locally as synchronised. It then pulls: GetNew fetches changes in a date range and
 * keeps only those newer than the local timestamp. GetChangesFromCloud then saves them through
 * overridable hooks.
 */
using FarmManagement.Business.Model;
using FarmManagement.Core;
using FarmManagement.Core.Language;
using FarmManagement.Models;
using FarmManagement.Models.Core;
using FarmManagement.Service.Interfaces.Authentication;
using FarmManagement.Service.Interfaces.CloudDb;
using FarmManagement.Service.Interfaces.LocalDb;

namespace FarmManagement.Business.Data;

public abstract class BaseDataHandler<T> 
    where T:CanBeSyncronized
{
    private readonly ApplicationViewState applicationViewState;
    private readonly IBaseDataService<T> localDataService;
    private readonly IBasicOnlineService<T> onlineService;
    private readonly IAuthenticationHandler authenticationHandler;
    /// <summary>
    /// Display name inserted into the progress messages sent to the sync callbacks.
    /// </summary>
    private readonly string componentName;

    protected BaseDataHandler(
        ApplicationViewState applicationViewState,
        IBaseDataService<T> localDataService,
        IBasicOnlineService<T> onlineService,
        IAuthenticationHandler authenticationHandler,
        string componentName
    )
    {
        this.applicationViewState = applicationViewState;
        this.localDataService = localDataService;
        this.onlineService = onlineService;
        this.authenticationHandler = authenticationHandler;
        this.componentName = componentName;
    }

    /// <summary>
    /// Subclass hook; when it returns false, Upload returns an error response holding an
    /// InvalidOperationException, and PushChangesToCloud uploads nothing and still reports success.
    /// </summary>
    protected virtual bool CanUpload() => true;

    public async Task<BusinessLayerResponse<bool>> Delete(T item)
    {
        try
        {
            // Only the local store is touched; nothing is sent online here.
            await this.localDataService.Delete(item);

            return new BusinessLayerResponse<bool>()
            {
                Response = true
            };
        } 
        catch (Exception ex)
        {
            return new BusinessLayerResponse<bool>()
            {
                Error = ex
            };
        }
    }

    public async Task<BusinessLayerResponse<IEnumerable<T>>> Get(bool includeDeleted = false)
    {
        try
        {
            var entries = await this.localDataService.Get(includeDeleted);
            return new BusinessLayerResponse<IEnumerable<T>>()
            {
                Response = entries
            };
        }
        catch (Exception ex)
        {
            return new BusinessLayerResponse<IEnumerable<T>>()
            {
                Error = ex
            };
        }
    }

    public async Task<BusinessLayerResponse<T>> GetFirstOrDefault()
    {
        try
        {
            var entry = await this.localDataService.GetFirstOrDefault();
            return new BusinessLayerResponse<T>()
            {
                Response = entry
            };
        }
        catch (Exception ex)
        {
            return new BusinessLayerResponse<T>()
            {
                Error = ex
            };
        }
    }

    public async Task<BusinessLayerResponse<T>> Get(string id)
    {
        try
        {
            var entry = await this.localDataService.Get(id);
            return new BusinessLayerResponse<T>()
            {
                Response = entry
            };
        }
        catch (Exception ex)
        {
            return new BusinessLayerResponse<T>()
            {
                Error = ex
            };
        }
    }

    /// <summary>
    /// Any failure reading the local timestamp becomes null, which DoGetNew treats as having no
    /// local copy, so the online item is kept.
    /// </summary>
    public async Task<long?> GetTimeStamp(string id)
    {
        try
        {
            return await this.localDataService.GetTimeStamp(id);
        }
        catch (Exception ex)
        {
            return null;
        }
    }

    public virtual async Task<BusinessLayerResponse<bool>> Save(T data, bool sync = false)
    {
        try
        {
            // Response carries the local service's own return value rather than a fixed true.
            var queued = await this.localDataService.Save(data, sync);
            return new BusinessLayerResponse<bool>()
            {
                Response = queued
            };
        }
        catch (Exception ex)
        {
            return new BusinessLayerResponse<bool>()
            {
                Error = ex
            };
        }
    }

    public virtual async Task<BusinessLayerResponse<bool>> Save(IEnumerable<T> data, bool sync = false)
    {
        try
        {
            // The sequence is materialised into a list before it reaches the local service;
            // Response is true whenever no exception escapes.
            await this.localDataService.Save(data.ToList(), sync);
            return new BusinessLayerResponse<bool>()
            {
                Response = true
            };
        }
        catch (Exception ex)
        {
            return new BusinessLayerResponse<bool>()
            {
                Error = ex
            };
        }
    }

    /// <summary>
    /// Runs only after both the online save and the local save have completed; subclasses use it
    /// for follow-up work on the uploaded item.
    /// </summary>
    protected virtual async Task AfterUpload(T data)
    {
        await Task.CompletedTask;
    }

    public async Task<BusinessLayerResponse<bool>> Upload(T data)
    {
        try
        {
            if (!this.CanUpload()) {
                throw new InvalidOperationException();
            }

            try
            {
                // The item returned by the online service replaces data, so the local copy saved
                // below holds the online version.
                data = await this.onlineService.Save(data);
            } catch (UnauthorizedAccessException)
            {
                // Both exception kinds get one retry after an authentication refresh; if the
                // refresh reports false, the original exception is rethrown and ends up in the
                // Error of the returned response.
                if (await this.authenticationHandler.RefreshAuthentication(false, false))
                    data = await this.onlineService.Save(data);
                else
                    throw;
            } catch (OnlineDataException)
            {
                if (await this.authenticationHandler.RefreshAuthentication(false, false))
                    data = await this.onlineService.Save(data);
                else
                    throw;
            }

            // Goes through the virtual Save with sync set, so an overriding Save also applies to
            // uploaded items.
            await Save(data, true);
            await AfterUpload(data);

            return new BusinessLayerResponse<bool>()
            {
                Response = true
            };
        }
        catch (Exception ex)
        {
            return new BusinessLayerResponse<bool>()
            {
                Error = ex
            };
        }
    }

    public virtual async Task<IEnumerable<T>> GetUnSynchronized()
    {
        return await this.localDataService.GetUnSynchronised();
    }

    public virtual async Task<IEnumerable<T>> AfterLoadProcessData(IEnumerable<T> data)
    {
        return await Task.FromResult(data);
    }

    public async Task SyncChanges(CancellationToken token, DateTime start, DateTime end, Action<string>? callback = null, string? childPath = null)
    {
        // Pushing before pulling sends pending local edits first; the push result is not
        // inspected, so the pull runs even when uploads failed.
        await PushChangesToCloud(token, callback);
        await GetChangesFromCloud(token, start, end, callback, childPath);
    }

    public async Task<(bool HasData, IReadOnlyCollection<T> Items)> GetChangesFromCloud(CancellationToken token, DateTime start, DateTime end, Action<string>? callback = null, string? childPath = null)
    {
        var hasData = false;
        var items = new List<T>();

        var onlineChanges = await GetNew(start, end, childPath);
        // A failed or empty fetch returns (false, empty list) without invoking the callback.
        if (onlineChanges.Success && onlineChanges.Response != null && onlineChanges.Response.Any())
        {
            items.AddRange(await AfterLoadProcessData(onlineChanges.Response));
            // The count is taken from the fetched items before AfterLoadProcessData, while the
            // items saved below are the ones it returned.
            callback?.Invoke(string.Format(Strings.Sync_GetNewItemsFormat, onlineChanges.Response.Count(), this.componentName));
            hasData = true;

            foreach (var item in items)
            {
                // Cancellation throws out of the loop, and items saved before it stay saved.
                token.ThrowIfCancellationRequested();
                await SaveNewFromOnline(item);
            }
        }

        return (hasData, items);
    }

    /// <summary>
    /// Override to customise how a new entry from online should be saved
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    protected virtual async Task SaveNewFromOnline(T data)
    {
        await Save(data, true);
    }

    public virtual async Task<BusinessLayerResponse<IEnumerable<T>>> GetNew(DateTime start, DateTime end, string? childPath = null, bool force = false)
    {
        try
        {
            return await DoGetNew(start, end, childPath, force);
        }  
        catch (UnauthorizedAccessException)
        {
            try
            {
                // A refresh or retry that itself throws is swallowed, and the original exception
                // is rethrown unwrapped, so GetChangesFromCloud and SyncChanges receive it as an
                // exception rather than an error response.
                if (await this.authenticationHandler.RefreshAuthentication(false, false))
                {
                    return await DoGetNew(start, end, childPath, force);
                }
            }
            catch (Exception)
            {
            }
            throw;
        }
        catch (OnlineDataException)
        {
            try
            {
                if (await this.authenticationHandler.RefreshAuthentication(false, false))
                {
                    return await DoGetNew(start, end, childPath, force);
                }
            }
            catch (Exception)
            {
            }
            throw;
        }
        catch (Exception ex)
        {
            // Every other exception is returned as an error response instead of being thrown.
            return new BusinessLayerResponse<IEnumerable<T>>()
            {
                Error = ex
            };
        }
    }


    private async Task<BusinessLayerResponse<IEnumerable<T>>> DoGetNew(DateTime start, DateTime end, string? childPath, bool force)
    {
        var onlineChanges = await this.onlineService.GetChanges(start, end, childPath, force);

        var filteredItems = new List<T>();
        foreach(var item in onlineChanges)
        {
            var existingTimestamp = await GetTimeStamp(item.Id);
            // An online item is dropped only when a local timestamp exists, its own timestamp is
            // non-zero, and the local one is equal or later. For example, local 200 against online
            // 150 or 200 drops it, while online 0 is always kept.
            if (existingTimestamp != null && item.Timestamp != 0)
            {
                if (existingTimestamp >= item.Timestamp)
                {
                    continue;
                }
            }
            filteredItems.Add(item);
        }

        return new BusinessLayerResponse<IEnumerable<T>>()
        {
            Response = filteredItems
        };
    }

    /// <summary>
    /// Uploads every unsynchronised item; the result carries the last failed upload's error, if
    /// any, while the failed items stay unsynchronised for the next push.
    /// </summary>
    public async Task<BusinessLayerResponse<bool>> PushChangesToCloud(CancellationToken token, Action<string>? callback = null)
    {
        var result = new BusinessLayerResponse<bool>() { Response = true };
        if (CanUpload())
        {
            var unsynchronised = await this.GetUnSynchronized();
            if (unsynchronised.Any())
            {
                callback?.Invoke(string.Format(Strings.Sync_UploadNewItemsFormat, unsynchronised.Count(), this.componentName));
                foreach (var changed in unsynchronised)
                {
                    // Cancellation ends the push with an exception, and items uploaded before it
                    // stay synchronised.
                    token.ThrowIfCancellationRequested();
                    var response = await this.Upload(changed);
                    if (!response.Success) result = response;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Deletion by date is applied to the local store only.
    /// </summary>
    public async Task DestroyBefore(DateTime before)
    {
        await this.localDataService.DestroyBefore(before);
    }
}
