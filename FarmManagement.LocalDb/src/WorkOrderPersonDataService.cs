/*
 * Reads stored PersonWorkOrder records and returns them as app models. Most lookups pass a
 * predicate to the inherited GetByPredicate. GetLastMonthsByPersonId reads the table itself,
 * converts each row through GetModel and sorts the results. A record whose End is TimeSpan.Zero is
 * treated as still open.
 */
using FarmManagement.Models;
using FarmManagement.Core.DotNetExtensions;
using FarmManagement.Service.Interfaces.LocalDb;
using DbModels = FarmManagement.DbModels;
using System.Linq.Expressions;
using FarmManagement.DbModels.Builder;

namespace FarmManagement.LocalDb.Services
{
    public class WorkOrderPersonDataService : BasicDataService<DbModels.PersonWorkOrder, PersonWorkOrder>, IWorkOrderPersonDataService
    {
        public WorkOrderPersonDataService(DatabaseConnection connection, SqlLiteViewModelBuilder viewModelBuilder) : base(connection, viewModelBuilder)
        {
        }
        /// <summary>
        /// Both bounds are inclusive. The result is copied into a list so it fits the read-only
        /// collection return type.
        /// </summary>
        public async Task<IReadOnlyCollection<PersonWorkOrder>> Get(DateTime start, DateTime end)
        {
            return (await GetByPredicate(p => p.Date >= start && p.Date <= end, false)).ToList();
        }
        public async Task<IEnumerable<PersonWorkOrder>> GetByWorkOrderId(string workOrderId)
        {
            return (await GetByPredicate(p => p.WorkOrderId == workOrderId, false));
        }

        /// <summary>
        /// A record counts as open for the person when it has started (Start above zero) and has
        /// not ended (End still zero).
        /// </summary>
        public async Task<IEnumerable<PersonWorkOrder>> GetActiveForPerson(string personId)
        {
            return (await GetByPredicate(p => p.PersonId == personId && p.Start > TimeSpan.Zero && p.End == TimeSpan.Zero, false));
        }

        /// <summary>
        /// Widens the given date to a whole-day window. Unlike GetActiveForPerson, this checks only
        /// End, so a record that has not started also matches.
        /// </summary>
        public async Task<IEnumerable<PersonWorkOrder>> GetActive(DateTime date)
        {
            var end = date.EndOfDay();
            var start = date.StartOfDay();

            return (await GetByPredicate(p => p.Date >= start && p.Date <= end
            && p.End == TimeSpan.Zero, false));
        }

        /// <summary>
        /// By default the window runs from three months ago up to now. The lower bound is exclusive
        /// and the upper bound inclusive.
        /// </summary>
        public async Task<IEnumerable<PersonWorkOrder>> GetLastMonthsByPersonId(string personId, DateTime? from = null, DateTime? untill = null)
        {
            var startLimit = from ?? DateTime.Now.AddMonths(-3);
            var endLimit = untill ?? DateTime.Now;

            // This query reads the table directly instead of going through GetByPredicate, so it
            // drops soft-deleted rows itself.
            var workRecords = await (await Database.Table<DbModels.PersonWorkOrder>())
                .Where(p => p.PersonId == personId && !p.IsDeleted && p.Date > startLimit && p.Date <= endLimit)
                .ToListAsync();

            var modelTasks = workRecords.Select(_ => GetModel(_)).ToList();

            // The conversions run concurrently, and the results come back in input order.
            var workOrderPersons = await Task.WhenAll(modelTasks);
            
            // Sorts newest date first, then the latest Ended first within a date. An empty result
            // is returned as the empty array.
            if (workOrderPersons.Any())
            {
                return workOrderPersons
                    .OrderByDescending(w => w.Date)
                    .ThenByDescending(w => w.Ended)
                    .ToList();
            }

            return workOrderPersons;
        }
    }
}
