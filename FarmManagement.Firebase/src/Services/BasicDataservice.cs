/*
 * Base class for Firebase stores that keep one record type DbT in a database node and hand out
 * ModelT objects. Each public call opens its node through OpenDb, which subclasses override to
 * pick another node or a child, and then runs a Do* helper on that path. Writes go through
 * DoCommit, which stamps version, user and a ServerTimeStamp, creates or replaces the record,
 * calls the AfterSave hook and converts the stored record back. Delete only flags IsDeleted;
 * Destroy removes the record and calls AfterDelete. Firebase errors leave as
 * UnauthorizedAccessException or OnlineDataException.
 */
using AutoMapper;
using Firebase.Auth;
using Firebase.Database;
using Firebase.Database.Query;
using FarmManagement.Core;
using FarmManagement.Core.ViewBuilder;
using FarmManagement.Firebase.DbModels;
using FarmManagement.Models;
using Newtonsoft.Json;
using System.Net;

namespace FarmManagement.Firebase.Services;

public abstract class BasicDataservice<DbT, ModelT> where DbT : FirebaseModel where ModelT : CanBeSyncronized
{
    readonly ViewModelFactory viewModelBuilder;
    protected FirebaseDatabaseConnection firebaseDatabaseClient { get; private set; }
    /// <summary>
    /// The private constructor only sets the client; the protected one chains through it.
    /// </summary>
    private BasicDataservice(FirebaseDatabaseConnection firebaseDatabaseClient)
    {
        this.firebaseDatabaseClient = firebaseDatabaseClient;
    }

    protected BasicDataservice(FirebaseDatabaseConnection firebaseDatabaseClient, ViewModelFactory viewModelBuilder) : this(firebaseDatabaseClient)
    {
        this.viewModelBuilder = viewModelBuilder;
    }

    /// <summary>
    /// The default node is the lowercase DbT type name, e.g. a type called ErrorLog reads from
    /// "errorlog"; item is ignored here.
    /// </summary>
    protected virtual async Task<ChildQuery> OpenDb(ModelT? item = default)
    {
        if (firebaseDatabaseClient == null)
            throw new NotImplementedException();
        return await this.firebaseDatabaseClient.OpenDb(typeof(DbT).Name.ToLower());
    }

    /// <summary>
    /// Null gives default. When DbT already is a ModelT it is returned as is; otherwise the builder
    /// converts it, and a null result throws NotImplementedException.
    /// </summary>
    protected virtual async Task<ModelT?> GetModel(DbT? dbModel)
    {
        if (dbModel == null)
            return default;

        ModelT? model = dbModel as ModelT;
        if (model == null)
        {
            if (viewModelBuilder != null)
                model = await viewModelBuilder.BuildModel<ModelT, DbT>(dbModel);

            if (model == null)
                throw new NotImplementedException("Implement converter");
        }

        return model;
    }

    /// <summary>
    /// The builder converts first; if that gives null, AutoMapper maps ModelT to DbT with a
    /// configuration built on every call, and a mapping error is swallowed so the null check throws
    /// instead.
    /// </summary>
    protected virtual async Task<DbT?> GetDbModel(ModelT? model)
    {
        if (model == null)
            return default;

        DbT? dbModel = null;
        if (viewModelBuilder != null)
            dbModel = await viewModelBuilder.BuildViewModel<DbT, ModelT>(model);

        if (dbModel == null)
        {
            try
            {
                MapperConfiguration cfg = new MapperConfiguration(cfg => { cfg.CreateMap<ModelT, DbT>(); });
                IMapper mapper = cfg.CreateMapper();
                dbModel = mapper.Map<DbT>(model);
            }
            catch (Exception) { }

            if (dbModel == null)
                throw new NotImplementedException("Implement cast");
        }

        return dbModel;
    }

    protected async Task<IReadOnlyCollection<ModelT>> DoGetChanges(ChildQuery path, DateTime? start, DateTime? end = null, bool force = false)
    {
        try
        {
            // force lowers the start to DateTime.MinValue so the range begins at the earliest
            // time.
            if (force)
                start = DateTime.MinValue;

            var nullChanged = await path.OrderBy("Timestamp").NullTime().OnceAsync<DbT>();
            foreach (var n in nullChanged)
            {
                // Each record without a timestamp gets its key as Id when its Id is missing or
                // different, and is committed again, which also gives it a timestamp.
                if (n.Object.Id == null || n.Object.Id != n.Key)
                    n.Object.Id = n.Key;

                await DoCommit(path, n.Object);
            }

            FirebaseQuery query = path;
            // With a start, the path is ordered by Timestamp and starts there; with no start, the
            // plain path is used.
            if (start.HasValue)
            {
                OrderQuery orderByStart = path.OrderBy("Timestamp");
                query = orderByStart.StartAtUnixTimestamp(start);
            }

            if (end.HasValue)
            {
                // An end alone orders by Timestamp first; after a start, the existing filter only
                // gets an end bound.
                if (query is ChildQuery)
                {
                    OrderQuery orderByEnd = ((ChildQuery)query).OrderBy("Timestamp");
                    query = orderByEnd.EndAtUnixTimestamp(end.Value);
                }
                else if (query is FilterQuery)
                {
                    query = ((FilterQuery)query).EndAtUnixTimestamp(end.Value);
                }
            }
            IReadOnlyCollection<FirebaseObject<DbT>> dbResponse = await query.OnceAsync<DbT>();

            string url = await query.BuildUrlAsync();

            // Repaired records that the range query did not return are appended, matched by key;
            // Task.WhenAll keeps the input order.
            return await Task.WhenAll(dbResponse
                .Select(d => GetModel(d.Object))
                .Concat(nullChanged.Where(n => !dbResponse.Any(d => d.Key == n.Key))
                .Select(d => GetModel(d.Object))).ToList());
        }
        catch (FirebaseException ex)
        {
            // Unauthorized becomes UnauthorizedAccessException; any other Firebase error becomes
            // OnlineDataException with its status code.
            if (ex.StatusCode == HttpStatusCode.Unauthorized)
                throw new UnauthorizedAccessException(ex.Message, ex);

            throw new OnlineDataException(ex.Message, ex, ex.StatusCode);
        }
    }

    public async Task<IReadOnlyCollection<ModelT>> GetChanges(DateTime start, DateTime? end = null, string? childPath = null, bool force = false)
    {
        if (force)
            start = DateTime.MinValue;

        ChildQuery query = await OpenDb();
        if (!string.IsNullOrEmpty(childPath))
            query = query.Child(childPath);

        return await DoGetChanges(query, start, end, force);
    }

    public async Task Delete(ModelT model)
    {
        DbT? dbModel = await GetDbModel(model);
        ChildQuery path = await OpenDb(model);
        await DoDelete(path, dbModel);
    }

    /// <summary>
    /// Soft delete: the record stays, with IsDeleted set and a fresh timestamp, so change queries
    /// still return it.
    /// </summary>
    protected async Task DoDelete(ChildQuery path, DbT? dbModel)
    {
        dbModel.IsDeleted = true;
        await DoCommit(path, dbModel);
    }

    public async Task Destroy(ModelT model)
    {
        ChildQuery path = await OpenDb(model);
        await DoDestroy(path, model);
    }

    /// <summary>
    /// Removes the child under model.Id; the model is converted before removal so AfterDelete still
    /// gets a record.
    /// </summary>
    protected async Task DoDestroy(ChildQuery path, ModelT model)
    {
        DbT? dbModel = await GetDbModel(model);
        await path.Child(model.Id).DeleteAsync();
        await AfterDelete(dbModel);
    }

    public async Task<ModelT?> GetFirstOrDefault()
    {
        ChildQuery path = await OpenDb();
        return await DoGetFirstOrDefault(path);
    }
    protected async Task<ModelT?> DoGetFirstOrDefault(ChildQuery path)
    {
        // Reads the node at path itself as one DbT.
        DbT? result = await path.OnceSingleAsync<DbT?>();
        if (result != null)
        {
            return await GetModel(result);
        }
        return default(ModelT);
    }

    public async Task<IReadOnlyCollection<ModelT>> Get()
    {
        ChildQuery path = await OpenDb();
        return await DoGet(path);
    }

    protected async Task<IReadOnlyCollection<ModelT>> DoGet(ChildQuery path)
    {
        var dbResponse = await path.OnceAsync<DbT>();
        return await Task.WhenAll(dbResponse.Select(d => GetModel(d.Object)).ToList());
    }

    public async Task<ModelT?> Get(string id)
    {
        ChildQuery path = await OpenDb();
        return await DoGet(path, id);
    }

    protected async Task<ModelT?> DoGet(ChildQuery path, string id)
    {
        DbT? result = await path.Child(id).OnceSingleAsync<DbT?>();
        // A soft-deleted record reads as default; a missing one also gives default through
        // GetModel.
        if (result != null && result.IsDeleted)
            return default(ModelT);

        return await GetModel(result);
    }

    public async Task<ModelT?> Save(ModelT model, bool keepChangeDate = false)
    {
        ChildQuery path = await OpenDb(model);
        return await DoSave(path, model, keepChangeDate);
    }

    public async Task UpdateRaw(ModelT model)
    {
        ChildQuery path = await OpenDb(model);
        DbT? dbModel = await GetDbModel(model);

        // Passing true keeps the record's existing Timestamp.
        await DoCommit(path, dbModel, true);
    }

    protected async Task<ModelT?> DoSave(ChildQuery path, ModelT model, bool keepChangeDate = false)
    {
        DbT? dbModel = await GetDbModel(model);
        return await DoCommit(path, dbModel, keepChangeDate);
    }

    private async Task<ModelT?> DoCommit(ChildQuery path, DbT dbModel, bool keepChangeDate = false)
    {
        try
        {
            dbModel.Version = VersionNumberHelper.GetVersionText();
            dbModel.ChangedBy = this.firebaseDatabaseClient.GetCurrentUserId();

            if (!keepChangeDate)
                dbModel.Timestamp = new ServerTimeStamp();

            // With no Id, PostAsync stores the record under a new generated key, and the Id field
            // is then patched to that key so the record carries its own key.
            if (string.IsNullOrEmpty(dbModel.Id))
            {
                var dbPost = await path.PostAsync(dbModel);
                dbModel = dbPost.Object;

                // Set id as pushing the new model does not give an url for a id patching
                dbModel.Id = dbPost.Key;
                await path.Child(dbPost.Key).PatchAsync(new { Id = dbPost.Key });
            }
            else
            {
                DbT? result = null;
                try
                {
                    // With an Id, the record at that key is replaced and then read back, so the
                    // caller gets the stored state.
                    await path.Child(dbModel.Id).PutAsync(dbModel);
                    result = await path.Child(dbModel.Id).OnceSingleAsync<DbT>();
                    dbModel = result;
                }
                catch (Exception e)
                {
                    // A FileNotFoundException from the put or the read makes the record be posted
                    // again under a new key, unless it is flagged deleted; any other exception is
                    // rethrown.
                    if (e is FileNotFoundException)
                    {
                        if (!dbModel.IsDeleted)
                        {
                            var dbPost = await path.PostAsync(dbModel);
                            dbModel = dbPost == null ? null : dbPost.Object;
                        }
                    }
                    else
                        throw;
                }
            }

            // AfterSave runs after every completed write, before the record is converted back to a
            // model.
            await AfterSave(dbModel);
            return await GetModel(dbModel);
        }
        catch (FirebaseException ex)
        {
            if (ex.StatusCode == HttpStatusCode.Unauthorized)
                throw new UnauthorizedAccessException(ex.Message, ex);

            throw new OnlineDataException(ex.Message, ex, ex.StatusCode);
        }
    }

    /// <summary>
    /// Both hooks do nothing here; subclasses override them for follow-up writes.
    /// </summary>
    protected virtual async Task AfterSave(DbT model)
    {
        await Task.CompletedTask;
        return;
    }

    protected virtual async Task AfterDelete(DbT? model)
    {
        await Task.CompletedTask;
        return;
    }
}
