/*
 * Reads registrations and kg or amount totals through the local data service and wraps most
 * results in a BusinessLayerResponse. Both Save overrides fill in EstimatedKg before handing the
 * data to the base Save. The estimate is computed only when EstimatedKg is 0 and Amount is
 * positive. It loads the registration's box through BoxHandler and passes the registration and box
 * to RegistrationToKgHelper.RegistrationToKg. GetByWorkOrderId and GetAllOnline return raw results
 * and let exceptions propagate.
 */
using FarmManagement.Business.Helpers;
using FarmManagement.Models.Core;
using FarmManagement.Service.Interfaces.Authentication;
using FarmManagement.Service.Interfaces.CloudDb;
using FarmManagement.Service.Interfaces.LocalDb;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FarmManagement.Business.Data
{
    public class WorkOrderRegistrationHandler : BaseDataHandler<Models.Registration>
    {
        /// <summary>
        /// Online service, read only by GetAllOnline.
        /// </summary>
        private readonly IWorkOrderRegistrationOnlineService onlineService;
        private readonly IRegistrationDataService workOrderRegistrationDataService;
        /// <summary>
        /// Used only to load the box that the kg estimate needs.
        /// </summary>
        private readonly BoxHandler boxHandler;

        public WorkOrderRegistrationHandler(
            IWorkOrderRegistrationOnlineService service,
            IRegistrationDataService workOrderRegistrationDataService,
            ApplicationViewState viewState,
            IAuthenticationHandler authenticationHandler,
            BoxHandler boxHandler) :
            base(
                viewState,
                workOrderRegistrationDataService,
                service,
                authenticationHandler,
                Core.Language.Strings.Word_Registrations)
        {
            this.onlineService = service;
            this.workOrderRegistrationDataService = workOrderRegistrationDataService;
            this.boxHandler = boxHandler;
        }

        /// <summary>
        /// Returns registrations for the given date as stored; no estimate is filled on read.
        /// </summary>
        public async Task<Model.BusinessLayerResponse<IEnumerable<Models.Registration>>> GetWithDate(DateTime dateTime)
        {
            try
            {
                var list = await workOrderRegistrationDataService.GetWithDate(dateTime);

                return new Model.BusinessLayerResponse<IEnumerable<Models.Registration>>() { Response = list };
            }
            catch (Exception ex)
            {
                return new Model.BusinessLayerResponse<IEnumerable<Models.Registration>>() { Error = ex };
            }
        }

        /// <summary>
        /// The total is computed by the data service; this handler adds no arithmetic and turns a
        /// thrown exception into Error, which leaves Response at 0.
        /// </summary>
        public async Task<Model.BusinessLayerResponse<double>> GetKgForOrder(string harvestOrderId)
        {
            try
            {
                double result = await workOrderRegistrationDataService.GetKgForOrder(harvestOrderId);

                return new Model.BusinessLayerResponse<double>() { Response = result };
            }
            catch (Exception ex)
            {
                return new Model.BusinessLayerResponse<double>() { Error = ex };
            }
        }

        public async Task<Model.BusinessLayerResponse<double>> GetKgByPersonWorkOrder(string personWorkOrderId)
        {
            try
            {
                double result = await workOrderRegistrationDataService.GetKgByPersonWorkOrderId(personWorkOrderId);

                return new Model.BusinessLayerResponse<double>() { Response = result };
            }
            catch (Exception ex)
            {
                return new Model.BusinessLayerResponse<double>() { Error = ex };
            }
        }

        /// <summary>
        /// Returns the data service's amount total for the same person work order key that
        /// GetKgByPersonWorkOrder uses for kg.
        /// </summary>
        public async Task<Model.BusinessLayerResponse<double>> GetAmountByPersonWorkOrderId(string personWorkOrderId)
        {
            try
            {
                double result = await workOrderRegistrationDataService.GetAmountByPersonWorkOrderId(personWorkOrderId);

                return new Model.BusinessLayerResponse<double>() { Response = result };
            }
            catch (Exception ex)
            {
                return new Model.BusinessLayerResponse<double>() { Error = ex };
            }
        }

        public async Task<Model.BusinessLayerResponse<IEnumerable<Models.Registration>>> GetByPersonWorkOrder(string personWorkOrderId)
        {
            try
            {
                var list = await workOrderRegistrationDataService.GetByPersonWorkOrderId(personWorkOrderId);

                return new Model.BusinessLayerResponse<IEnumerable<Models.Registration>>() { Response = list };
            }
            catch (Exception ex)
            {
                return new Model.BusinessLayerResponse<IEnumerable<Models.Registration>>() { Error = ex };
            }
        }

        public async Task<Model.BusinessLayerResponse<double>> GetKgForWorkOrder(string workOrderId)
        {
            try
            {
                double result = await workOrderRegistrationDataService.GetKgForWorkOrder(workOrderId);

                return new Model.BusinessLayerResponse<double>() { Response = result };
            }
            catch (Exception ex)
            {
                return new Model.BusinessLayerResponse<double>() { Error = ex };
            }
        }

        /// <summary>
        /// Arguments go to the data service in the same order, work order id first, then person id.
        /// </summary>
        public async Task<Model.BusinessLayerResponse<double>> GetKgForPersonAndWorkOrder(string workOrderId, string personId)
        {
            try
            {
                double result = await workOrderRegistrationDataService.GetKgForPersonAndWorkOrder(workOrderId, personId);

                return new Model.BusinessLayerResponse<double>() { Response = result };
            }
            catch (Exception ex)
            {
                return new Model.BusinessLayerResponse<double>() { Error = ex };
            }
        }

        /// <summary>
        /// Takes the whole person work order entity instead of its id, and passes it to the data
        /// service unchanged.
        /// </summary>
        public async Task<Model.BusinessLayerResponse<double>> GetKgForPersonWorkOrder(Models.PersonWorkOrder personWorkOrder)
        {
            try
            {
                double result = await workOrderRegistrationDataService.GetKgForPersonWorkOrder(personWorkOrder);

                return new Model.BusinessLayerResponse<double>() { Response = result };
            }
            catch (Exception ex)
            {
                return new Model.BusinessLayerResponse<double>() { Error = ex };
            }
        }

        public async Task<Model.BusinessLayerResponse<double>> GetAmountForPersonWorkOrder(Models.PersonWorkOrder personWorkOrder)
        {
            try
            {
                double result = await workOrderRegistrationDataService.GetAmountForPersonWorkOrder(personWorkOrder);

                return new Model.BusinessLayerResponse<double>() { Response = result };
            }
            catch (Exception ex)
            {
                return new Model.BusinessLayerResponse<double>() { Error = ex };
            }
        }

        /// <summary>
        /// Amount counterpart of GetKgForPersonAndWorkOrder, with the same argument order.
        /// </summary>
        public async Task<Model.BusinessLayerResponse<double>> GetAmountForPersonAndWorkOrder(string workOrderId, string personId)
        {
            try
            {
                double result = await workOrderRegistrationDataService.GetAmountForPersonAndWorkOrder(workOrderId, personId);

                return new Model.BusinessLayerResponse<double>() { Response = result };
            }
            catch (Exception ex)
            {
                return new Model.BusinessLayerResponse<double>() { Error = ex };
            }
        }

        /// <summary>
        /// The estimate is filled only when it is missing and there is something to weigh. With
        /// Amount 12 and EstimatedKg 0 it is computed; with EstimatedKg 3.5 it is kept; with Amount
        /// 0 it stays 0. A failed box lookup throws before base.Save, so the registration is not
        /// saved and the exception is returned as Error.
        /// </summary>
        public async override Task<Model.BusinessLayerResponse<bool>> Save(Models.Registration registration, bool sync = false)
        {
            try
            {
                if (registration.EstimatedKg == 0 && registration.Amount > 0)
                {
                    await UpdateEstimateKg(registration);
                }

                return await base.Save(registration, sync);
            }
            catch (Exception ex)
            {
                return new Model.BusinessLayerResponse<bool>() { Error = ex };
            }
        }

        /// <summary>
        /// Changes the registration in place. The helper receives the box lookup's Response as it
        /// is, so the estimate depends on the helper's handling of that value.
        /// </summary>
        private async Task UpdateEstimateKg(Models.Registration registration)
        {
            var box = await boxHandler.Get(registration.BoxId);
            registration.EstimatedKg = RegistrationToKgHelper.RegistrationToKg(registration, box.Response);
        }

        /// <summary>
        /// Estimates are filled one registration at a time, then the whole collection is passed to
        /// a single base Save. If any box lookup throws, nothing is saved, but registrations
        /// processed earlier keep their new EstimatedKg in memory.
        /// </summary>
        public async override Task<Model.BusinessLayerResponse<bool>> Save(IEnumerable<Models.Registration> registrations, bool sync = false)
        {
            try
            {
                foreach (var registration in registrations)
                {
                    if (registration.EstimatedKg == 0 && registration.Amount > 0)
                    { 
                        await UpdateEstimateKg(registration);
                    }
                }

                return await base.Save(registrations, sync);
            }
            catch (Exception ex)
            {
                return new Model.BusinessLayerResponse<bool>() { Error = ex };
            }
        }

        /// <summary>
        /// Returns the data service result directly without a response wrapper; exceptions
        /// propagate.
        /// </summary>
        public async Task<IEnumerable<Models.Registration>> GetByWorkOrderId(string id)
        {
            return await workOrderRegistrationDataService.GetByWorkOrderId(id);
        }

        /// <summary>
        /// Fetches the raw list from the online service without a response wrapper; exceptions
        /// propagate.
        /// </summary>
        public async Task<IEnumerable<Models.Registration>> GetAllOnline()
        {
            return await onlineService.GetRaw();
        }
    }
}
