/*
 * Reads work orders from the local SQLite table and converts each stored row into its view model
 * through the base class's GetModel. Simple filters go through the base GetByPredicate, where the
 * second argument is the same flag that Get passes on as includeDeleted. Date, sector,
 * latest-feedback and leader queries instead filter the table returned by Database.Table, run the
 * query, and then convert the rows. The methods share no state beyond the connection and builder
 * given to the base class, and they can be called in any order.
 */
using FarmManagement.DbModels.Builder;
using FarmManagement.Core.DotNetExtensions;
using FarmManagement.Service.Interfaces.LocalDb;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace FarmManagement.LocalDb.Services
{
    public class WorkOrderDataService : BasicDataService<DbModels.WorkOrder, Models.WorkOrder>, IWorkOrderDataService
    {
        public WorkOrderDataService(DatabaseConnection connection, SqlLiteViewModelBuilder viewModelBuilder) : base(connection, viewModelBuilder)
        {
        }

        public async Task<IEnumerable<Models.WorkOrder>> GetByHarvestOrderId(string id)
        {
            // Passing false gives the same result as Get with includeDeleted left false.
            return await GetByPredicate(o => o.HarvestOrderId == id, false);
        }

        public async Task<IEnumerable<Models.WorkOrder>> GetByLeaderId(string personId, DateTime day)
        {
            // Only the date part of day is compared, so a time-of-day on the argument does not
            // narrow the match.
            return await GetByPredicate(o => o.AssignedLeaderId == personId && o.Date == day.Date, false);
        }

        public async Task<IEnumerable<Models.WorkOrder>> GetUnfinishedByLeaderId(string personId)
        {
            return await GetByPredicate(o => o.AssignedLeaderId == personId && o.Open == true, false);
        }

        public async Task<IEnumerable<Models.WorkOrder>> GetWithDate(DateTime dateTime)
        {
            var table = await Database.Table();
            // A time of 14:30 on a day gives a window from that day's midnight up to, but not
            // including, the next midnight.
            var highLimit = dateTime.Date.AddDays(1D);
            var items = await table.Where(o => (o.Date >= dateTime.Date)
                    && (o.Date < highLimit) && o.IsDeleted == false)
                .ToListAsync();

            // Each row is converted by its own GetModel task, and Task.WhenAll keeps the results
            // in the same order as the rows.
            var results = items.Select(async m => await GetModel(m));
            return await Task.WhenAll(results);
        }

        public async Task<IEnumerable<Models.WorkOrder>> GetWithDate(DateTime startDate, DateTime? endDate)
        {
            var table = await Database.Table();
            // Without an end date, the upper bound comes from the EndOfDay extension on the start
            // day's midnight, and it is exclusive.
            var highLimit = startDate.Date.EndOfDay();
            if (endDate.HasValue)
                highLimit = endDate.Value;
            // Here startDate is compared with its time part kept, unlike the other date queries.
            var items = await table.Where(o => (o.Date >= startDate)
                    && (o.Date < highLimit) && o.IsDeleted == false)
                .ToListAsync();

            var results = items.Select(async m => await GetModel(m));
            return await Task.WhenAll(results);
        }

        public async Task<IEnumerable<Models.WorkOrder>> GetWithDateForSector(DateTime startDay, DateTime? endDay, string sectorId)
        {
            var table = await Database.Table();
            // When endDay is given, the whole of that day is included up to EndOfDay, and that
            // bound is exclusive.
            var highLimit = startDay.Date.AddDays(1D);
            if (endDay.HasValue)
                highLimit = endDay.Value.EndOfDay();
            var items = await table.Where(o => (o.SectorId == sectorId)
                    && (o.Date >= startDay.Date)
                    && (o.Date < highLimit) && o.IsDeleted == false)
                .ToListAsync();

            var results = items.Select(async m => await GetModel(m));
            return await Task.WhenAll(results);
        }

        public async Task<IEnumerable<Models.WorkOrder>> GetLatest(string sectorId)
        {
            var table = await Database.Table();
            var items =
                await table.Where(w => w.SectorFeedback != null && w.SectorId == sectorId && w.IsDeleted == false)
                    .OrderByDescending(w => w.Date)
                    .Take(5)
                    .ToListAsync();

            var results = items.Select(async m => await GetModel(m));

            return await Task.WhenAll(results);
        }

        public async Task<Models.WorkOrder> GetLastChangedForLeader(Models.Account leader)
        {
            var table = await Database.Table();
            // A match on either the leader's PersonId or Id is enough.
            var workOrder = await table.Where(o => o.Timestamp > 0 && (o.AssignedLeaderPersonId == leader.PersonId || o.AssignedLeaderId == leader.Id))
                .OrderByDescending(o => o.Timestamp)
                .FirstOrDefaultAsync();
            
            if(workOrder == null || workOrder.Timestamp == 0)
            {
                // This fallback drops the Timestamp filter, so it returns the leader's top order
                // even when no order has a positive Timestamp.
                workOrder = await table.Where(o => (o.AssignedLeaderPersonId == leader.PersonId || o.AssignedLeaderId == leader.Id))
                    .OrderByDescending(o => o.Timestamp)
                    .FirstOrDefaultAsync();
            }
            return await GetModel(workOrder);
        }

        public async Task<IEnumerable<Models.WorkOrder>> Get(DateTime start, DateTime end, bool includeDeleted = false)
        {
            // Start is cut to midnight, but end is used exactly as given and is exclusive.
            return await GetByPredicate(o => o.Date >= start.Date && o.Date < end, includeDeleted);
        }
    }
}
