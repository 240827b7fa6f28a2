/*
 * Reads stored Registration records through the inherited GetByPredicate and either returns them
 * or totals their EstimatedKg or Amount. A total can cover a harvest order, a work order, one
 * person within a work order, or a single person work order given as a model or an id. Each total
 * is a LINQ sum over the matching records, so no match gives 0.
 */
using FarmManagement.Core.DotNetExtensions;
using FarmManagement.Service.Interfaces.LocalDb;
using DbModels = FarmManagement.DbModels;
using System.Linq.Expressions;
using FarmManagement.DbModels.Builder;

namespace FarmManagement.LocalDb.Services
{
    public class WorkOrderRegistrationDataService : BasicDataService<DbModels.Registration, FarmManagement.Models.Registration>, IRegistrationDataService
    {
        public WorkOrderRegistrationDataService(DatabaseConnection connection, SqlLiteViewModelBuilder viewModelBuilder) : base(connection, viewModelBuilder)
        {
        }
        /// <summary>
        /// Filters on HarvestOrderId, while GetKgForWorkOrder below filters on WorkOrderId.
        /// </summary>
        public async Task<double> GetKgForOrder(string id)
        {
            var regs = await GetByPredicate(o => o.HarvestOrderId == id, false);
            return regs.Sum(db => db.EstimatedKg);
        }
        public async Task<double> GetKgForWorkOrder(string id)
        {
            var regs = await GetByPredicate(o => o.WorkOrderId == id, false);
            return regs.Sum(db => db.EstimatedKg);
        }

        /// <summary>
        /// Both ids must match, so the same person's registrations on other work orders are left
        /// out.
        /// </summary>
        public async Task<double> GetKgForPersonAndWorkOrder(string workOrderId, string personId)
        {
            var regs = await GetByPredicate(o => o.PersonId == personId && o.WorkOrderId == workOrderId, false);
            return regs.Sum(r => r.EstimatedKg);
        }
        /// <summary>
        /// Uses only the model's Id, so it gives the same total as GetKgByPersonWorkOrderId.
        /// </summary>
        public async Task<double> GetKgForPersonWorkOrder(FarmManagement.Models.PersonWorkOrder personWorkOrder)
        {
            var regs = await GetByPredicate(o => o.PersonWorkOrderId == personWorkOrder.Id, false);

            return regs.Sum(r => r.EstimatedKg);
        }
        /// <summary>
        /// Uses the same filter as GetKgForPersonAndWorkOrder but sums the counted Amount instead
        /// of the weight.
        /// </summary>
        public async Task<double> GetAmountForPersonAndWorkOrder(string workOrderId, string personId)
        {
            var regs = await GetByPredicate(o => o.PersonId == personId && o.WorkOrderId == workOrderId, false);
            return regs.Sum(r => r.Amount);
        }
        public async Task<double> GetAmountForPersonWorkOrder(FarmManagement.Models.PersonWorkOrder personWorkOrder)
        {
            var regs = await GetByPredicate(o => o.PersonWorkOrderId == personWorkOrder.Id, false);

            return regs.Sum(r => r.Amount);
        }

        /// <summary>
        /// Covers the whole calendar day of dateTime as a half-open range. For a time of 14:30,
        /// records from that day's midnight up to, but not including, the next midnight match, so
        /// the time of day passed in has no effect.
        /// </summary>
        public async Task<IEnumerable<FarmManagement.Models.Registration>> GetWithDate(DateTime dateTime)
        {
            var highLimit = dateTime.Date.AddDays(1);
            return await GetByPredicate(o => o.Date >= dateTime.Date && o.Date <highLimit, false);
        }

        /// <summary>
        /// Takes the id directly, for callers that hold only the id and not a PersonWorkOrder
        /// model.
        /// </summary>
        public async Task<double> GetKgByPersonWorkOrderId(string personWorkOrderId)
        {
            var regs = await GetByPredicate(w => w.PersonWorkOrderId == personWorkOrderId, false);
            return regs.Sum(r => r.EstimatedKg);
        }
        public async Task<double> GetAmountByPersonWorkOrderId(string personWorkOrderId)
        {
            var regs = await GetByPredicate(w => w.PersonWorkOrderId == personWorkOrderId, false);
            return regs.Sum(r => r.Amount);
        }
        /// <summary>
        /// Returns the registrations themselves, the same set whose weight and amount the two
        /// methods above total.
        /// </summary>
        public async Task<IEnumerable<FarmManagement.Models.Registration>> GetByPersonWorkOrderId(string personWorkOrderId)
        {
            return await GetByPredicate(w => w.PersonWorkOrderId == personWorkOrderId, false);
        }
        public async Task<IEnumerable<FarmManagement.Models.Registration>> GetByWorkOrderId(string id)
        {
            return await GetByPredicate(w => w.WorkOrderId == id, false);
        }
    }
}
