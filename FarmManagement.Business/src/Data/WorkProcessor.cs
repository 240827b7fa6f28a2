/*
 * Coordinates work orders, the people assigned to them and their harvest registrations so derived
 * values stay consistent after a change. SynchronizeRaw pulls raw data from the online services in
 * three passes (work orders, person work, registrations) and saves it locally in batches. The
 * Process overloads cascade downward: a work order closes and processes its person work, person
 * work recalculates its kg from registrations, and registrations estimate their kg and refresh
 * their person work. Each level can end by rebuilding work order statistics. The sync flag is
 * handed to the save and statistics calls, and in sync mode registration processing only saves.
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
using FarmManagement.Service.Interfaces.Authentication;
using FarmManagement.Service.Interfaces.CloudDb;

namespace FarmManagement.Business.Data
{
    public class WorkProcessor
    {
        private readonly IWorkOrderOnlineService service;
        private readonly IWorkOrderPersonOnlineService workOrderPersonOnlineService;
        private readonly IWorkOrderRegistrationOnlineService workOrderRegistrationOnlineService;
        private readonly WorkOrderHandler workOrderHandler;
        private readonly WorkOrderPersonHandler workOrderPersonHandler;
        private readonly WorkOrderRegistrationHandler workOrderRegistrationHandler;
        private readonly WorkOrderStatisticsBuilder workOrderStatisticsBuilder;
        private readonly ApplicationViewState applicationViewState;
        private readonly BoxHandler boxHandler;
        private readonly ISessionDataService sessionDataService;

        public WorkProcessor(IWorkOrderOnlineService service,
             IWorkOrderPersonOnlineService workOrderPersonOnlineService,
             IWorkOrderRegistrationOnlineService workOrderRegistrationOnlineService,
             WorkOrderHandler workOrderHandler,
             WorkOrderPersonHandler workOrderPersonHandler,
             WorkOrderRegistrationHandler workOrderRegistrationHandler,
             WorkOrderStatisticsBuilder workOrderStatisticsBuilder,
             ApplicationViewState applicationViewState,
             BoxHandler boxHandler,
             ISessionDataService sessionDataService)
        {
            this.service = service;
            this.workOrderPersonOnlineService = workOrderPersonOnlineService;
            this.workOrderRegistrationOnlineService = workOrderRegistrationOnlineService;
            this.workOrderHandler = workOrderHandler;
            this.workOrderPersonHandler = workOrderPersonHandler;
            this.workOrderRegistrationHandler = workOrderRegistrationHandler;
            this.workOrderStatisticsBuilder = workOrderStatisticsBuilder;
            this.applicationViewState = applicationViewState;
            this.boxHandler = boxHandler;
            this.sessionDataService = sessionDataService;
        }

        /// <summary>
        /// Downloads work orders, person work and registrations and stores them locally, reporting
        /// progress through actionCallback with localized text ending in the data type's name.
        /// Returns true only if the worker and registration lists are not null and at least one of
        /// the three batch runs succeeded. Any exception, including cancellation, yields false.
        /// </summary>
        public async Task<bool> SynchronizeRaw(System.Threading.CancellationToken cancellationToken, Action<string> actionCallback)
        {
            bool ok;

            try
            {
                // Work order sync with batches
                actionCallback(FarmManagement.Core.Language.Strings.LoadingData + " " + FarmManagement.Core.Language.Strings.Word_WorkOrder);
                var allWorkorders = await service.GetRaw();

                // A user who is only a field team leader keeps just the work orders assigned to
                // them, and the later worker and registration filters rely on this filtered list.
                if (applicationViewState.IsFieldTeamLeaderOnly())
                {
                    allWorkorders = allWorkorders.Where(o => o.AssignedLeaderId == applicationViewState.CurrentUser.Id);
                }
                
                Action<string> action = s => actionCallback(s + " " + FarmManagement.Core.Language.Strings.Word_WorkOrder);

                // The helper receives the list, a setter that records the sync time in the
                // session, the progress action, the per-batch save and the last stored sync time.
                // Each batch checks for cancellation first and saves with sync set to true. It
                // then saves the session, so the sync time kept there is persisted along with the
                // data.
                ok = await SynchronisationBatchHelper.ProcessBatch<WorkOrder>(allWorkorders.ToList(), d => { applicationViewState.Session.RawWorkOrderSyncTime = d; }, 
                    action, 
                    async batch => { cancellationToken.ThrowIfCancellationRequested(); var result = await workOrderHandler.Save(batch, true); await sessionDataService.Save(applicationViewState.Session); return result; }, applicationViewState.Session.RawWorkOrderSyncTime);

                // Worker sync with batches
                
                actionCallback(FarmManagement.Core.Language.Strings.LoadingData + " " + FarmManagement.Core.Language.Strings.Word_PersonWork);
                var allWorkers = await workOrderPersonOnlineService.GetRaw();
                if (applicationViewState.IsFieldTeamLeaderOnly())
                {
                    // Person work is kept only when its WorkOrderId matches the Id of a work order
                    // left after the team leader filter.
                    allWorkers = allWorkers.Where(o => allWorkorders.Any(w => w.Id == o.WorkOrderId));
                }

                action = s => actionCallback(s + " " + FarmManagement.Core.Language.Strings.Word_PersonWork);

                // The earlier result is kept so the overall result becomes an OR: work orders
                // false and workers true gives true.
                var ok2 = ok;
                ok = await SynchronisationBatchHelper.ProcessBatch<PersonWorkOrder>(allWorkers.ToList(), d => { applicationViewState.Session.RawPersonWorkSyncTime = d; },
                    action,
                    async batch => { cancellationToken.ThrowIfCancellationRequested(); var result = await workOrderPersonHandler.Save(batch, true); await sessionDataService.Save(applicationViewState.Session); return result; }, applicationViewState.Session.RawPersonWorkSyncTime);

                ok = ok2 | ok;

                // Registration sync with batches
                actionCallback(FarmManagement.Core.Language.Strings.LoadingData + " " + FarmManagement.Core.Language.Strings.Word_Registrations);
                var allRegistrations = await workOrderRegistrationOnlineService.GetRaw();

                if (applicationViewState.IsFieldTeamLeaderOnly())
                {
                    allRegistrations = allRegistrations.Where(o => allWorkorders.Any(w => w.Id == o.WorkOrderId));
                }

                action = s => actionCallback(s + " " + FarmManagement.Core.Language.Strings.Word_Registrations);
                var ok3 = ok;
                // Registrations go through Process with sync true, which only saves them locally,
                // so kg estimates, person work totals and statistics are left untouched here.
                ok = await SynchronisationBatchHelper.ProcessBatch<Registration>(allRegistrations.ToList(), d => { applicationViewState.Session.RawRegistrationSyncTime = d; },
                    action,
                    async batch => { cancellationToken.ThrowIfCancellationRequested(); var result = await Process(batch.ToList(), true, true); await sessionDataService.Save(applicationViewState.Session); return result; }, applicationViewState.Session.RawRegistrationSyncTime);
                
                ok = ok3 | ok;

                return allRegistrations != null && allWorkers != null && ok;
            }
            catch (Exception ex)
            {
                // Cancellation raised by ThrowIfCancellationRequested also ends here as false.
                return false;
            }
        }

        /// <summary>
        /// For each work order, a stop time greater than zero closes it and finishes all of its
        /// person work at that time before the order is saved. The person work is then reprocessed
        /// to refresh kg totals, and statistics are built when updateStatistics is true.
        /// </summary>
        public async Task Process(IReadOnlyCollection<WorkOrder> workOrders, bool updateStatistics = true, bool sync = false)
        {            
            foreach (var work in workOrders)
            {
                // Automatically close open work persons if a stop time has been set
                var personWork = await workOrderPersonHandler.GetByWorkOrder(work.Id);
                if (work.Stopped > TimeSpan.Zero)
                {
                    work.Open = false;
                    foreach (var person in personWork.Response)
                    {
                        await workOrderPersonHandler.FinishWork(person, work.Stopped);
                    }
                }
            
                await workOrderHandler.Save(work, sync);

                // Reuses the person work loaded at the start of the loop, so each entry gets its
                // kg recalculated and is saved again.
                await Process(personWork.Response.ToList(), updateStatistics, sync);

                if (updateStatistics)
                {
                    await workOrderStatisticsBuilder.BuildStatistics(work, sync);
                }
            }
        }

        public async Task Process(WorkOrder work, bool updateStatistics = true, bool sync = false)
        {
            await Process(new[] {work}, updateStatistics, sync);
        }

        /// <summary>
        /// Recalculates and saves each person work entry, skipping null entries, then rebuilds
        /// statistics once per distinct work order the entries belong to.
        /// </summary>
        public async Task Process(IReadOnlyCollection<PersonWorkOrder> personWorkOrders, bool updateStatistics = true, bool sync = false)
        {
            // Get all work orders that the persons belongs to so we can update the statistics
            var workorderIds = personWorkOrders.Select(w => w.WorkOrderId).Distinct().ToList();

            foreach (var personWorkOrder in personWorkOrders)
            {
                if (personWorkOrder != null)
                {
                    // Kg is refreshed from the registration amounts before saving, so the stored
                    // entry holds the current total.
                    await CalculatePersonWorkorderAmount(personWorkOrder);

                    await workOrderPersonHandler.Save(personWorkOrder, sync);
                }
            }

            if (updateStatistics)
            {
                await UpdateWorkOrderStatistics(workorderIds, sync);
            }
        }

        public async Task Process(PersonWorkOrder personWorkOrder, bool updateStatistics = true, bool sync = false)
        {
            await Process(new[] { personWorkOrder }, updateStatistics, sync);
        }

        /// <summary>
        /// A null registration returns a response with default values: Response false and no Error.
        /// </summary>
        public async Task<BusinessLayerResponse<bool>> Process(Registration registration, bool updateStatistics = true, bool sync = false)
        {
            if (registration == null)
            {
                return new BusinessLayerResponse<bool>();
            }

            return await Process(new[] { registration }, updateStatistics, sync);
        }

        /// <summary>
        /// Registrations are saved in every mode. Outside sync mode they first get an estimated kg,
        /// and after the save their person work totals and, if asked, work order statistics are
        /// refreshed. Exceptions are returned as Error instead of thrown.
        /// </summary>
        public async Task<BusinessLayerResponse<bool>> Process(IReadOnlyCollection<Registration> registrations, bool updateStatistics = true, bool sync = false)
        {
            try
            {
                var list = registrations.Where(r => r.Date.Date == DateTime.Now.Date).ToList();

                if (!sync)
                {
                    // Estimates are set before the save so the stored registrations carry them.
                    await UpdateRegistrationEstimateKg(registrations);
                }
            
                await workOrderRegistrationHandler.Save(registrations, sync);

                if (!sync)
                {
                    // Person work totals come from the registration handler, so this runs after
                    // the save to include these registrations.
                    await UpdateRegistrationPersonWorkOrders(registrations, sync);

                    if (updateStatistics)
                    {
                        await UpdateWorkOrderStatistics(registrations, sync);
                    }
                }

                return new BusinessLayerResponse<bool> { Response = true };
            }
            catch (Exception ex)
            {
                return new BusinessLayerResponse<bool> { Error = ex };
            }
        }

        /// <summary>
        /// Sets EstimatedKg on each non-null registration with a positive Amount, while others keep
        /// their current estimate. Kilogram registrations use the amount as is (Amount 12 gives 12
        /// kg). The rest look up their box type, one lookup per registration, and convert through
        /// RegistrationToKgHelper.
        /// </summary>
        private async Task UpdateRegistrationEstimateKg(IReadOnlyCollection<Registration> registrations)
        {
            if (registrations.Any())
            {
                var updateKg = registrations.Where(r => r != null && r.Amount > 0);
                foreach (var updateKgItem in updateKg)
                {
                    if(updateKgItem.RegistrationType == RegistrationType.Kilogram)
                    {
                        updateKgItem.EstimatedKg = updateKgItem.Amount;
                    }
                    else
                    {
                        var boxType = await boxHandler.Get(updateKgItem.BoxId);
                        updateKgItem.EstimatedKg = RegistrationToKgHelper.RegistrationToKg(updateKgItem, boxType.Response);
                    }
                }
            }
        }

        private async Task UpdateWorkOrderStatistics(IReadOnlyCollection<Registration> registrations, bool sync)
        {
            var workOrderIds = registrations.Select(r => r.WorkOrderId).Distinct().ToList();
            await UpdateWorkOrderStatistics(workOrderIds, sync);
        }

        /// <summary>
        /// Duplicate ids are removed again here so each work order is fetched and rebuilt once.
        /// Statistics are built from the stored work order returned by the handler.
        /// </summary>
        private async Task UpdateWorkOrderStatistics(IReadOnlyCollection<string> workOrderIds, bool sync)
        {
            foreach (var workorderId in workOrderIds.Distinct())
            {
                var workorder = await workOrderHandler.Get(workorderId);
                await workOrderStatisticsBuilder.BuildStatistics(workorder.Response, sync);
            }
        }

        /// <summary>
        /// Reloads each distinct person work order referenced by the registrations and skips ids
        /// the handler cannot find. Only entries whose kg changed are saved, in one call that may
        /// receive an empty list.
        /// </summary>
        private async Task UpdateRegistrationPersonWorkOrders(IReadOnlyCollection<Registration> registrations, bool sync)
        {
            var personWorkOrderIds = registrations.ToList().Select(r => r.PersonWorkOrderId).Distinct().ToList();
            var saveList = new List<PersonWorkOrder>();

            foreach (var personWorkOrderId in personWorkOrderIds)
            {
                var personWorkOrder = await workOrderPersonHandler.Get(personWorkOrderId);
                if (personWorkOrder.Response != null)
                {
                    if (await CalculatePersonWorkorderAmount(personWorkOrder.Response))
                    {
                        saveList.Add(personWorkOrder.Response);
                    }
                }
            }

            await workOrderPersonHandler.Save(saveList,sync);
        }

        /// <summary>
        /// Replaces Kg with the amount the registration handler reports for this person work order
        /// and returns whether it changed. Example: Kg 40 and a reported 55 sets Kg to 55 and
        /// returns true, while a reported 40 leaves it and returns false.
        /// </summary>
        private async Task<bool> CalculatePersonWorkorderAmount(PersonWorkOrder personWorkOrder)
        {
            var response = await workOrderRegistrationHandler.GetAmountByPersonWorkOrderId(personWorkOrder.Id);
            if (personWorkOrder.Kg != response.Response)
            {
                personWorkOrder.Kg = response.Response;
                return true;
            }

            return false;
        }


        /// <summary>
        /// Marks the work order's registrations, then its person work, then the order itself as
        /// deleted. Each level is saved through Process outside sync mode with statistics updates
        /// turned off.
        /// </summary>
        public async Task DeleteWorkOrder(string id)
        {
            var registrationList = (await workOrderRegistrationHandler.GetByWorkOrderId(id)).ToList();
            foreach (var registration in registrationList)
            {
                registration.IsDeleted = true;
            }
            await Process(registrationList, false);

            var personList = (await workOrderPersonHandler.GetByWorkOrder(id)).Response.ToList();
            foreach (var person in personList)
            {
                person.IsDeleted = true;
            }
            await Process(personList, false);

            var workOrder = await workOrderHandler.Get(id);
            workOrder.Response.IsDeleted = true;
            await Process(workOrder.Response, false);
        }

        /// <summary>
        /// Returns the distinct calendar days of open work orders from the user's active work that
        /// are dated before today. An unsuccessful or empty response gives an empty list. Example:
        /// open orders at 09:00 and 15:00 on the same earlier day yield that one day.
        /// </summary>
        public async Task<List<DateTime>> GetOldWorkDays()
        {
            var response = await workOrderHandler.GetMyActiveWork();
            if (response.Success && response.Response.Any())
            {
                var workOrders = response.Response.Where(o =>
                    o.Date.Date < DateTime.Now.Date && o.Open);
                if (workOrders.Any())
                {
                    return workOrders.Select(o => o.Date.Date).Distinct().ToList();
                }
            }

            return new List<DateTime>();
        }

        /// <summary>
        /// The parent work order is fetched before the person work is deleted, then reprocessed
        /// with statistics so its person work and statistics are recalculated after the removal.
        /// </summary>
        public async Task Delete(PersonWorkOrder personWorkOrder)
        {
            var workOrder = await workOrderHandler.Get(personWorkOrder.WorkOrderId);
            await workOrderPersonHandler.Delete(personWorkOrder);
            await Process(workOrder.Response);
        }

        /// <summary>
        /// Gathers the work order ids touched by unsynchronized work orders, person work and
        /// registrations, and drops null or empty ids and duplicates. It then rebuilds statistics
        /// for each of them locally, with sync false.
        /// </summary>
        internal async Task PrepareNewWorkForSynchronization()
        {
            var workOrders = await workOrderHandler.GetUnSynchronized();
            var persons = await workOrderPersonHandler.GetUnSynchronized();
            var registrations = await workOrderRegistrationHandler.GetUnSynchronized();

            var ids = workOrders.Select(w => w.Id).ToList();
            ids.AddRange(persons.Select(p => p.WorkOrderId));
            ids.AddRange(registrations.Select(r => r.WorkOrderId));

            ids = ids.Where(w => !string.IsNullOrEmpty(w)).Distinct().ToList();

            if (ids.Any())
            {
                await UpdateWorkOrderStatistics(ids, false);
            }
        }
    }
}
