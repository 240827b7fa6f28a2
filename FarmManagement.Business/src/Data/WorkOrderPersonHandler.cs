/*
 * Manages records that tie a person, or a team placeholder with no person, to a work order: it
 * creates them dated today, stamps end times and reads them back through the local data service.
 * FinishPersonsWork and FinishWork share one rule. A record whose Start equals TimeSpan.Zero is
 * deleted and flagged IsDeleted, one whose End equals TimeSpan.Zero gets the finish time and is
 * saved, and any other record is returned unchanged. FinishPersonsWork first reloads the record by
 * id, while FinishWork trusts the caller's copy. Most methods return a BusinessLayerResponse with
 * the result or the caught exception, but AddTeamPerson and GetActive let exceptions propagate.
 */
using FarmManagement.Core;
using FarmManagement.Models.Core;
using FarmManagement.Service.Interfaces.Authentication;
using FarmManagement.Service.Interfaces.CloudDb;
using FarmManagement.Service.Interfaces.LocalDb;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FarmManagement.Business.Data
{
    public class WorkOrderPersonHandler : BaseDataHandler<Models.PersonWorkOrder>
    {
        /// <summary>
        /// Typed data service used for the person-specific queries and for direct saves that bypass
        /// the base Save.
        /// </summary>
        private readonly IWorkOrderPersonDataService workOrderPersonDataService;

        public WorkOrderPersonHandler(
            ApplicationViewState viewState,
            IWorkOrderPersonOnlineService service,
            IAuthenticationHandler authenticationHandler,
            IWorkOrderPersonDataService workOrderPersonDataService) :
            base(
                viewState,
                workOrderPersonDataService,
                service,
                authenticationHandler,
                Core.Language.Strings.Word_PersonWork)
        {
            this.workOrderPersonDataService = workOrderPersonDataService;
        }

        /// <summary>
        /// Date is today from the local clock. Start is set to the current time of day only when
        /// started is true; otherwise it keeps its default. The finish methods delete a record
        /// whose Start still equals TimeSpan.Zero.
        /// </summary>
        public async Task<Model.BusinessLayerResponse<Models.PersonWorkOrder>> AddToWorkOrder(Models.Person person, string workOrderId, bool started = false)
        {
            try
            {
                var data = new Models.PersonWorkOrder
                {
                    Date = DateTime.Now.Date,
                    PersonId = person.Id,
                    WorkOrderId = workOrderId
                };

                if (started)
                {
                    data.Start = DateTime.Now.TimeOfDay;
                }

                // Saves straight through the data service rather than the base Save, and returns
                // the new record in Response.
                await workOrderPersonDataService.Save(data);

                return new Model.BusinessLayerResponse<Models.PersonWorkOrder>() { Response = data };
            }
            catch (Exception ex)
            {
                return new Model.BusinessLayerResponse<Models.PersonWorkOrder>() { Error = ex };
            }
        }

        /// <summary>
        /// Creates a team row with a null PersonId and IsTeam set, dated today with no start time.
        /// The result is not wrapped, so save failures throw to the caller.
        /// </summary>
        public async Task AddTeamPerson(string workOrderId)
        {
            var data = new Models.PersonWorkOrder
            {
                Date = DateTime.Now.Date,
                PersonId = null,
                WorkOrderId = workOrderId,
                IsTeam = true
            };

            await workOrderPersonDataService.Save(data);
        }

        /// <summary>
        /// Loads by id and overwrites End with the current time of day, even if End was already
        /// set. A failed load or save is returned as Error with no Response.
        /// </summary>
        public async Task<Model.BusinessLayerResponse<bool>> Finish(string id)
        {
            try
            {
                var data = await workOrderPersonDataService.Get(id);
                data.End = DateTime.Now.TimeOfDay;
                await workOrderPersonDataService.Save(data);

                return new Model.BusinessLayerResponse<bool>() { Response = true };
            }
            catch (Exception ex)
            {
                return new Model.BusinessLayerResponse<bool>() { Error = ex };
            }
        }

        /// <summary>
        /// The record is reloaded by id through the base Get and replaces the caller's object, so
        /// the stored Start and End decide the outcome. finishTime.Time.Value is read only on the
        /// End branch; if Time has no value, the exception is returned as Error.
        /// </summary>
        public async Task<Model.BusinessLayerResponse<Models.PersonWorkOrder>> FinishPersonsWork(Models.PersonWorkOrder personWorkOrder, ActionTimeContainer finishTime)
        {
            try
            {
                // Fix fra migration, workOrder sendes med fra view, men de andre står til null ...
                personWorkOrder = (await Get(personWorkOrder.Id)).Response;

                // A record that never started is removed rather than closed. The returned object
                // is flagged IsDeleted so the caller can tell this outcome from a finished one.
                if (personWorkOrder.Start == TimeSpan.Zero)
                {
                    await workOrderPersonDataService.Delete(personWorkOrder);
                    personWorkOrder.IsDeleted = true;
                }
                else if (
                    personWorkOrder.End == TimeSpan.Zero)
                {
                    // Reached only when End is still zero, so an already finished record keeps its
                    // original end time.
                    personWorkOrder.End = finishTime.Time.Value;
                    await workOrderPersonDataService.Save(personWorkOrder);
                }

                return new Model.BusinessLayerResponse<Models.PersonWorkOrder>() { Response = personWorkOrder };
            }
            catch (Exception ex)
            {
                return new Model.BusinessLayerResponse<Models.PersonWorkOrder>() { Error = ex };
            }
        }

        /// <summary>
        /// Same rule as FinishPersonsWork but without the reload, so the caller's Start and End
        /// values decide. For example, Start 08:00 and End zero gets End set to finishTime and is
        /// saved.
        /// </summary>
        public async Task<Model.BusinessLayerResponse<Models.PersonWorkOrder>> FinishWork(Models.PersonWorkOrder personWorkOrder, TimeSpan finishTime)
        {
            try
            {
                if (personWorkOrder.Start == TimeSpan.Zero)
                {
                    await workOrderPersonDataService.Delete(personWorkOrder);
                    personWorkOrder.IsDeleted = true;
                }
                else if (
                    personWorkOrder.End == TimeSpan.Zero)
                {
                    personWorkOrder.End = finishTime;
                    await workOrderPersonDataService.Save(personWorkOrder);
                }

                return new Model.BusinessLayerResponse<Models.PersonWorkOrder>() { Response = personWorkOrder };
            }
            catch (Exception ex)
            {
                return new Model.BusinessLayerResponse<Models.PersonWorkOrder>() { Error = ex };
            }
        }

        /// <summary>
        /// Null from or untill values are passed through unchanged, so any default range is chosen
        /// by the data service.
        /// </summary>
        public async Task<Model.BusinessLayerResponse<IEnumerable<Models.PersonWorkOrder>>> GetLastMonthsByPersonId(string id, DateTime? from = null, DateTime? untill = null)
        {
            try
            {
                var list = await workOrderPersonDataService.GetLastMonthsByPersonId(id, from, untill);

                return new Model.BusinessLayerResponse<IEnumerable<Models.PersonWorkOrder>>() { Response = list };
            }
            catch (Exception ex)
            {
                return new Model.BusinessLayerResponse<IEnumerable<Models.PersonWorkOrder>>() { Error = ex };
            }
        }

        public async Task<Model.BusinessLayerResponse<IReadOnlyCollection<Models.PersonWorkOrder>>> Get(DateTime start, DateTime end)
        {
            try
            {
                var list = await workOrderPersonDataService.Get(start, end);

                return new Model.BusinessLayerResponse<IReadOnlyCollection<Models.PersonWorkOrder>>() { Response = list };
            }
            catch (Exception ex)
            {
                return new Model.BusinessLayerResponse<IReadOnlyCollection<Models.PersonWorkOrder>>() { Error = ex };
            }
        }

        public async Task<Model.BusinessLayerResponse<IEnumerable<Models.PersonWorkOrder>>> GetByWorkOrder(string workOrderId)
        {
            try
            {
                var list = await workOrderPersonDataService.GetByWorkOrderId(workOrderId);

                return new Model.BusinessLayerResponse<IEnumerable<Models.PersonWorkOrder>>() { Response = list };
            }
            catch (Exception ex)
            {
                return new Model.BusinessLayerResponse<IEnumerable<Models.PersonWorkOrder>>() { Error = ex };
            }
        }

        public async Task<Model.BusinessLayerResponse<IEnumerable<Models.PersonWorkOrder>>> GetActiveForPerson(string personId)
        {
            try
            {
                var list = await workOrderPersonDataService.GetActiveForPerson(personId);

                return new Model.BusinessLayerResponse<IEnumerable<Models.PersonWorkOrder>>() { Response = list };
            }
            catch (Exception ex)
            {
                return new Model.BusinessLayerResponse<IEnumerable<Models.PersonWorkOrder>>() { Error = ex };
            }
        }

        /// <summary>
        /// Returns the data service result directly without a response wrapper; exceptions
        /// propagate.
        /// </summary>
        public async Task<IEnumerable<Models.PersonWorkOrder>> GetActive(DateTime date)
        {
            return await workOrderPersonDataService.GetActive(date);
        }
    }
}
