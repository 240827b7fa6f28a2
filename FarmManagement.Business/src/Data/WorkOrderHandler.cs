/*
 * Loads work orders through the local data service and, for most queries, returns them in a
 * BusinessLayerResponse that carries either the result or the caught exception in Error. Only
 * GetByHarvestOrder, GetMyWork and GetMyActiveWork pass their results through
 * AfterLoadProcessData. That step fills a missing CropCycleId by matching the harvest order's crop
 * and variety against the sector's crop cycles, and saves a new crop cycle when none matches. The
 * date, month, week, latest, last-changed and range queries return the data service results
 * unprocessed. UpdateTime and GetAllOnline are not wrapped, so their exceptions reach the caller.
 */
using FarmManagement.Core;
using FarmManagement.Core.DotNetExtensions;
using FarmManagement.Models.Core;
using FarmManagement.Service.Interfaces.Authentication;
using FarmManagement.Service.Interfaces.CloudDb;
using FarmManagement.Service.Interfaces.LocalDb;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace FarmManagement.Business.Data
{
    /// <summary>
    /// The same local and online services are handed to the base handler and also kept here for the
    /// queries this class adds.
    /// </summary>
    public class WorkOrderHandler : BaseDataHandler<Models.WorkOrder>
    {
        /// <summary>
        /// Online service, read only by GetAllOnline.
        /// </summary>
        private readonly IWorkOrderOnlineService service;
        private readonly IWorkOrderDataService workOrderDataService;
        /// <summary>
        /// Supplies the current user and the fallback active date for the leader queries.
        /// </summary>
        private readonly ApplicationViewState applicationViewState;
        /// <summary>
        /// Both handlers below are used only by PrepareResult to derive a crop cycle for orders
        /// that lack one.
        /// </summary>
        private readonly CropCycleHandler cropCycleHandler;
        private readonly HarvestOrderHandler harvestOrderHandler;

        public WorkOrderHandler(
            IWorkOrderOnlineService service,
            IWorkOrderDataService workOrderDataService,
            ApplicationViewState applicationViewState,
            IAuthenticationHandler authenticationHandler,
            CropCycleHandler cropCycleHandler,
            HarvestOrderHandler harvestOrderHandler) :
            base(
                applicationViewState,
                workOrderDataService,
                service,
                authenticationHandler,
                Core.Language.Strings.Word_WorkOrder)
        {
            this.service = service;
            this.workOrderDataService = workOrderDataService;
            this.applicationViewState = applicationViewState;
            this.cropCycleHandler = cropCycleHandler;
            this.harvestOrderHandler = harvestOrderHandler;
        }

        /// <summary>
        /// Runs AfterLoadProcessData, so each returned order without a CropCycleId can cost a
        /// harvest-order lookup and a crop-cycle lookup, and possibly a crop cycle save.
        /// </summary>
        public async Task<Model.BusinessLayerResponse<IEnumerable<Models.WorkOrder>>> GetByHarvestOrder(string id)
        {
            try
            {
                var result = await workOrderDataService.GetByHarvestOrderId(id);
                var response = await AfterLoadProcessData(result);

                return new Model.BusinessLayerResponse<IEnumerable<Models.WorkOrder>>() { Response = response };
            }
            catch (Exception ex)
            {
                return new Model.BusinessLayerResponse<IEnumerable<Models.WorkOrder>>() { Error = ex };
            }
        }

        /// <summary>
        /// A null activeDate falls back to applicationViewState.ActiveDate, and the leader is
        /// always the current user. If CurrentUser is null, the resulting exception is caught and
        /// returned as Error.
        /// </summary>
        public async Task<Model.BusinessLayerResponse<IEnumerable<Models.WorkOrder>>> GetMyWork(DateTime? activeDate = null)
        {
            try
            {
                var result = await workOrderDataService.GetByLeaderId(applicationViewState.CurrentUser.Id, activeDate ?? applicationViewState.ActiveDate);
                var response = await AfterLoadProcessData(result);

                return new Model.BusinessLayerResponse<IEnumerable<Models.WorkOrder>>() { Response = response };
            }
            catch (Exception ex)
            {
                return new Model.BusinessLayerResponse<IEnumerable<Models.WorkOrder>>() { Error = ex };
            }
        }

        /// <summary>
        /// Takes unfinished orders for the current user with no date filter, and post-processes
        /// them the same way as GetMyWork.
        /// </summary>
        public async Task<Model.BusinessLayerResponse<IEnumerable<Models.WorkOrder>>> GetMyActiveWork()
        {
            try
            {
                var result = await workOrderDataService.GetUnfinishedByLeaderId(applicationViewState.CurrentUser.Id);
                var response = await AfterLoadProcessData(result);

                return new Model.BusinessLayerResponse<IEnumerable<Models.WorkOrder>>() { Response = response };
            }
            catch (Exception ex)
            {
                return new Model.BusinessLayerResponse<IEnumerable<Models.WorkOrder>>() { Error = ex };
            }
        }

        /// <summary>
        /// The caller's order is changed in memory before the save, so Started and Stopped stay
        /// changed even if the save reports an Error. The call passes sync false to the base Save.
        /// </summary>
        public async Task<Model.BusinessLayerResponse<bool>> UpdateTime(Models.WorkOrder workOrder, TimeSpan start, TimeSpan end)
        {
            workOrder.Started = start;
            workOrder.Stopped = end;

            return await Save(workOrder, sync: false);
        }

        /// <summary>
        /// The result skips AfterLoadProcessData, so CropCycleId is left as stored.
        /// </summary>
        public async Task<Model.BusinessLayerResponse<IEnumerable<Models.WorkOrder>>> GetWithDate(DateTime dateTime)
        {
            try
            {
                var list = await workOrderDataService.GetWithDate(dateTime);

                return new Model.BusinessLayerResponse<IEnumerable<Models.WorkOrder>>() { Response = list };
            }
            catch (Exception ex)
            {
                return new Model.BusinessLayerResponse<IEnumerable<Models.WorkOrder>>() { Error = ex };
            }
        }
        public async Task<Model.BusinessLayerResponse<IEnumerable<Models.WorkOrder>>> GetLatest(string sectorId)
        {
            try
            {
                var list = await workOrderDataService.GetLatest(sectorId);

                return new Model.BusinessLayerResponse<IEnumerable<Models.WorkOrder>>() { Response = list };
            }
            catch (Exception ex)
            {
                return new Model.BusinessLayerResponse<IEnumerable<Models.WorkOrder>>() { Error = ex };
            }
        }

        /// <summary>
        /// An invalid month such as 0 or 13 makes the DateTime constructor throw
        /// ArgumentOutOfRangeException, which is returned as Error. The end of the range comes from
        /// the EndOfMonth extension applied to the first day of the month.
        /// </summary>
        public async Task<Model.BusinessLayerResponse<IEnumerable<Models.WorkOrder>>> GetByMonth(int year, int month)
        {
            try
            {
                var start = new DateTime(year, month, 1);
                var end = start.EndOfMonth();

                var list = await workOrderDataService.GetWithDate(start, end);

                return new Model.BusinessLayerResponse<IEnumerable<Models.WorkOrder>>() { Response = list };
            }
            catch (Exception ex)
            {
                return new Model.BusinessLayerResponse<IEnumerable<Models.WorkOrder>>() { Error = ex };
            }
        }

        /// <summary>
        /// The start date is not moved to a Monday, so the caller must pass the week's first day.
        /// The range runs from that day through six days later, covering seven days.
        /// </summary>
        public async Task<Model.BusinessLayerResponse<IReadOnlyCollection<Models.WorkOrder>>> GetByWeekForSector(DateTime monday, string sectorId)
        {
            try
            {
                var start = monday;
                var end = start.AddDays(6);

                var list = await workOrderDataService.GetWithDateForSector(start, end, sectorId);

                // ToList materialises the sequence so it satisfies the IReadOnlyCollection return
                // type.
                return new Model.BusinessLayerResponse<IReadOnlyCollection<Models.WorkOrder>>() { Response = list.ToList() };
            }
            catch (Exception ex)
            {
                return new Model.BusinessLayerResponse<IReadOnlyCollection<Models.WorkOrder>>() { Error = ex };
            }
        }

        /// <summary>
        /// Returns a single order, not a list, and it is not post-processed.
        /// </summary>
        public async Task<Model.BusinessLayerResponse<Models.WorkOrder>> GetLastChangedForLeader(Models.Account leader)
        {
            try
            {
                var list = await workOrderDataService.GetLastChangedForLeader(leader);

                return new Model.BusinessLayerResponse<Models.WorkOrder>() { Response = list };
            }
            catch (Exception ex)
            {
                return new Model.BusinessLayerResponse<Models.WorkOrder>() { Error = ex };
            }
        }

        /// <summary>
        /// includeDeleted is passed straight through, so deleted orders are excluded unless the
        /// caller asks for them.
        /// </summary>
        public async Task<Model.BusinessLayerResponse<IEnumerable<Models.WorkOrder>>> Get(DateTime start, DateTime end, bool includeDeleted = false)
        {
            try
            {
                var list = await workOrderDataService.Get(start, end, includeDeleted);

                return new Model.BusinessLayerResponse<IEnumerable<Models.WorkOrder>>() { Response = list };
            }
            catch (Exception ex)
            {
                return new Model.BusinessLayerResponse<IEnumerable<Models.WorkOrder>>() { Error = ex };
            }
        }

        /// <summary>
        /// Returns the online service's raw list without a response wrapper; exceptions propagate.
        /// </summary>
        public async Task<IEnumerable<Models.WorkOrder>> GetAllOnline()
        {
            return await service.GetRaw();
        }

        /// <summary>
        /// Orders are prepared one at a time with awaits in sequence, in their original order, into
        /// a new list. Each call to PrepareResult can do its own lookups and saves.
        /// </summary>
        public async override Task<IEnumerable<Models.WorkOrder>> AfterLoadProcessData(IEnumerable<Models.WorkOrder> data)
        {
            var result = new List<Models.WorkOrder>();

            foreach (var entity in data)
            {
                result.Add(await PrepareResult(entity));
            }

            return result;
        }

        /// <summary>
        /// Changes and returns the same instance. Only orders with a null or empty CropCycleId are
        /// touched, and an order that already has an id costs no lookups.
        /// </summary>
        private async Task<Models.WorkOrder> PrepareResult(Models.WorkOrder order)
        {
            if (string.IsNullOrEmpty(order.CropCycleId))
            {
                var harvestOrder = await harvestOrderHandler.Get(order.HarvestOrderId);
                var cropCycles = await cropCycleHandler.GetBySector(order.SectorId);

                // Nothing is changed unless the harvest order was found and the sector has at
                // least one crop cycle. In that case the order keeps an empty CropCycleId.
                if (harvestOrder.Response is not null && cropCycles.Response.Any())
                {
                    // Cycles are sorted by EndDate ascending, so among cycles with the same crop
                    // and variety the one with the earliest end date is chosen.
                    var cropCycle = cropCycles.Response.OrderBy(c => c.EndDate)
                        .FirstOrDefault(c => c.CropId == harvestOrder.Response.CropId && c.CropVarietyId == harvestOrder.Response.VarietyId);

                    // With no matching cycle, a new one is built for the harvest order's crop and
                    // variety in the order's sector, starting one year before the local time of
                    // the call, and saved with false as the second argument.
                    if (cropCycle is null)
                    {
                        cropCycle = new Models.CropCycle()
                        {
                            CropId = harvestOrder.Response.CropId,
                            CropVarietyId = harvestOrder.Response.VarietyId,
                            StartDate = DateTime.Now.AddYears(-1),
                            SectorId = order.SectorId
                        };

                        order.CropCycleId = cropCycle.Id;

                        await cropCycleHandler.Save(cropCycle, false);
                    }

                    // Reached for both a found and a newly created cycle, so the order always ends
                    // up pointing at the chosen cycle's Id.
                    order.CropCycleId = cropCycle.Id;
                }
            }

            return order;
        }
    }
}
