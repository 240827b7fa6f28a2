/*
 * Keeps records of one kind in a local SQLite table through LocalDatabase<DbT>. It converts domain
 * models to rows when writing and rows back to models when reading. Save assigns missing ids,
 * converts the models and hands the rows to CreateOrReplaceAll together with a sync flag. Reads
 * skip soft-deleted rows unless asked to include them. An in-memory model list is used only when a
 * subclass turns EnableCache on: Get(string) fills it and Save refreshes entries already in it.
 * Delete only marks a record as deleted, while Destroy and DestroyBefore remove rows from the
 * table.
 */
using AutoMapper;
using FarmManagement.Core;
using FarmManagement.Core.ViewBuilder;
using FarmManagement.DbModels.Builder;
using FarmManagement.Models;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text.Json;
using System.Threading.Tasks;

namespace FarmManagement.LocalDb.Services
{
    public partial class BasicDataService<DbT, ModelT> where DbT : CanBeSyncronized, FarmManagement.DbModels.ILocalDbItem, new()
        where ModelT : CanBeSyncronized
    {

        protected readonly LocalDatabase<DbT> Database;
        public virtual bool EnableCache => false;
        /// <summary>
        /// Only Get(string) adds entries to this list. UpdateCache replaces entries that are
        /// already here, so saving a record that was never read leaves the cache unchanged.
        /// </summary>
        private List<ModelT> cache = new List<ModelT>();
        /// <summary>
        /// Only Destroy checks this flag. Delete is a soft delete and ignores it.
        /// </summary>
        public virtual bool AllowDelete => true;
        protected SqlLiteViewModelBuilder ViewModelBuilder { get; }

        public BasicDataService(DatabaseConnection connection)
        {
            Database = new LocalDatabase<DbT>(connection);
        }
        public BasicDataService(DatabaseConnection connection, DbModels.Builder.SqlLiteViewModelBuilder viewModelBuilder) : this(connection)
        {

            ViewModelBuilder = viewModelBuilder;
        }

        /// <summary>
        /// Tries ViewModelBuilder first when one was supplied, then falls back to an AutoMapper map
        /// from ModelT to DbT, which is rebuilt on every call. Exceptions from either path are
        /// swallowed, so any failure surfaces as NotImplementedException when no row was produced.
        /// A null model returns default.
        /// </summary>
        public virtual async Task<DbT> GetDbModel(ModelT model)
        {
            if (model != null)
            {


                DbT dbModel = default(DbT);
                try
                {
                    if (ViewModelBuilder != null)
                    {
                        dbModel = await ViewModelBuilder.BuildViewModel<DbT, ModelT>(model);
                    }
                    // Reached when no builder was supplied or the builder returned null.
                    if (dbModel == null)
                    {
                        var config = new MapperConfiguration(cfg => cfg.CreateMap<ModelT, DbT>());
                        IMapper mapper = config.CreateMapper();
                        dbModel = mapper.Map<DbT>(model);
                    }
                }
                catch (Exception ex)
                {

                }
                if (dbModel == null)
                {
                    throw new NotImplementedException("Implement cast");
                }
                return dbModel;
            }
            return default(DbT);
        }

        /// <summary>
        /// Returns true for empty input and false on any exception instead of throwing. Otherwise
        /// it returns true only when the database reports as many written rows as were passed in.
        /// </summary>
        public virtual async Task<bool> Save(IReadOnlyCollection<ModelT> models, bool sync = false)
        {
            if (!models.Any())
                return true;
            try
            {
                // Generate Id for empty models
                foreach (var model in models.Where(m => string.IsNullOrEmpty(m.Id)))
                {
                    // Writes the id onto the caller's own objects, so callers see the new id after
                    // the save.
                    model.Id = SyncItemIdGenerator.Next();
                }

                // Convert models to dbmodels

                var dbModels = models.OfType<DbT>().ToList();

                // Models that are already DbT rows pass through unchanged. Only the others are
                // converted and appended after them; with three models of which one is DbT, the
                // list holds that one first and then the two converted rows.
                if (dbModels.Count() != models.Count())
                {
                    var convertedModels = await Task.WhenAll(models.Where(m => m is not DbT).Select(GetDbModel));
                    dbModels.AddRange(convertedModels);
                }
                int count = await Database.CreateOrReplaceAll(dbModels, sync);

                if (EnableCache)
                {
                    foreach (var item in dbModels)
                    {
                        // Matches each row back to its source model by id, because the cache holds
                        // ModelT objects rather than rows.
                        var model = models.FirstOrDefault(m => m.Id == item.Id);
                        this.UpdateCache(model, sync);
                    }
                }
                return count == dbModels.Count();
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// With sync set, the model is marked synchronized before it is cached. An existing entry
        /// with the same id is replaced and moved to the end of the list.
        /// </summary>
        private void UpdateCache(ModelT model, bool sync)
        {
            if (EnableCache && model != null)
            {
                if (sync)
                {
                    model.IsSynchronized = true;
                }
                var oldModel = cache.FirstOrDefault(c => c.Id == model.Id);
                if (oldModel != null)
                {
                    cache.Remove(oldModel);
                    cache.Add(model);
                }
            }
        }

        public async Task<IEnumerable<ModelT>> Get(bool includeDeleted = false)
        {
            // Passing includeDeleted as true disables the IsDeleted filter.
            var items = await (await Database.Table()).Where(a => includeDeleted || a.IsDeleted == false).ToListAsync();
            return await Task.WhenAll(items.Select(db => GetModel(db)));
        }

        public async Task<IEnumerable<ModelT>> GetUnSynchronised()
        {

            // Includes soft-deleted rows so that deletions can still be sent to the server.
            return await this.GetByPredicate(b => !b.IsSynchronized, true);
        }

        internal async Task<IEnumerable<ModelT>> GetByPredicate(Expression<Func<DbT, bool>> predicate, bool includeDeleted = false)
        {

            var items = await (await Database.Table()).Where(predicate).Where(a => includeDeleted || a.IsDeleted == false).ToListAsync();
            return await Task.WhenAll(items.Select(GetModel).ToList());
        }

        public async Task<ModelT> GetFirstOrDefault(Expression<Func<DbT, bool>> predicate, bool includeDeleted = false)
        {

            // The caller's predicate is applied after the deleted filter.
            var item = await (await this.Database.Table()).Where(a => includeDeleted || a.IsDeleted == false).FirstOrDefaultAsync(predicate);
            return item == null ? default : await GetModel(item);
        }

        /// <summary>
        /// This overload applies no deleted filter, and the row it finds, even a null one, goes
        /// straight to GetModel.
        /// </summary>
        internal async Task<ModelT> Get(Expression<Func<DbT, bool>> predicate)
        {
            var item = await (await Database.Table()).FirstOrDefaultAsync(predicate);
            return await GetModel(item);
        }
        public async Task<ModelT> GetFirstOrDefault()
        {

            var item = await (await this.Database.Table()).Where(a => a.IsDeleted == false).FirstOrDefaultAsync();
            return item == null ? default : await GetModel(item);
        }

        public async Task<long?> GetTimeStamp(string id)
        {

            // Ignores IsDeleted and returns null when no row has this id.
            var item = await (await this.Database.Table()).Where(a => a.Id == id).FirstOrDefaultAsync();
            return item?.Timestamp;
        }

        public async Task<ModelT> Get(string Id)
        {

            // A cache hit is returned as the cached instance without rereading the row or checking
            // IsDeleted.
            if (this.EnableCache)
            {
                var cachedItem = cache.FirstOrDefault(c => c.Id == Id);
                if (cachedItem != null)
                {
                    return cachedItem;
                }
            }
            // On a cache miss, the row is read whether or not it is deleted.
            var item = await (await this.Database.Table()).Where(p => p.Id == Id).FirstOrDefaultAsync();
            if (item == null)
            {
                return default(ModelT);
            }
            var model = await GetModel(item);
            if (model != null)
            {
                if (EnableCache)
                {
                    cache.Add(model);
                }
            }
            return model;
        }

        public async Task<bool> Delete(ModelT model)
        {
            CanBeSyncronized item = model;
            if (item != null)
            {
                // Soft delete: the row stays in the table until Destroy or DestroyBefore removes
                // it.
                item.IsDeleted = true;
                await Save(model);
                return true;
            }
            return false;
        }

        public async Task Destroy(ModelT model)
        {
            if (AllowDelete)
            {
                // Deletes every row with this id directly in the table and does not touch the
                // cache.
                await (await this.Database.Table()).Where(m => m.Id == model.Id).DeleteAsync();
            }
        }

        public async Task DestroyBefore(DateTime before)
        {
            // A DateTime one second after the Unix epoch in UTC gives 1000. A DateTime of
            // unspecified kind is converted as local time.
            var timestampLimit = ((DateTimeOffset)before).ToUnixTimeMilliseconds();
            // Removes only synchronized rows whose timestamp is positive and earlier than the
            // limit, whether or not they are marked deleted. Rows with a zero timestamp are kept.
            await (await this.Database.Table()).Where(m => m.IsSynchronized && m.Timestamp > 0 && m.Timestamp < timestampLimit).DeleteAsync();
        }
    }
}
