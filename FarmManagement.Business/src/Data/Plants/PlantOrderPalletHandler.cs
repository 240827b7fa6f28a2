/*
 * Order pallet handler built on the shared base data handler, with one extra query that loads the
 * pallets for the date now active in the application view state. The query reads from the local
 * data service and reports failures inside the response instead of throwing.
 */
using System;
using FarmManagement.Business.Model;
using FarmManagement.Models.Plants;
using FarmManagement.Service.Interfaces.Authentication;
using FarmManagement.Service.Interfaces.CloudDb.Plants;
using FarmManagement.Service.Interfaces.LocalDb;
using System.Threading.Tasks;
using FarmManagement.Core;
using FarmManagement.Models.Core;
using FarmManagement.Core.Language;

namespace FarmManagement.Business.Data.Plants
{
    public class PlantOrderPalletHandler : BaseDataHandler<OrderPallet>
    {
        private readonly ApplicationViewState applicationViewState;
        private readonly IOrderPalletDataService orderPalletDataService;

        public PlantOrderPalletHandler(ApplicationViewState applicationViewState, AccessControl accessControl, IOrderPalletOnlineService orderPalletOnlineService, IAuthenticationHandler authenticationHandler, IOrderPalletDataService orderPalletDataService) : 
            base(applicationViewState, orderPalletDataService, orderPalletOnlineService, authenticationHandler, Strings.Word_OrderPallet)
        {
            // Kept here as well as in the base class because GetForActiveDate reads the active
            // date and queries the local service directly.
            this.applicationViewState = applicationViewState;
            this.orderPalletDataService = orderPalletDataService;
        }

        public async Task<BusinessLayerResponse<System.Collections.Generic.IEnumerable<OrderPallet>>> GetForActiveDate()
        {
            try
            {
                // Date drops the time of day, so an active date of 14:30 on a given day queries
                // that day at midnight.
                var activeDate = applicationViewState.ActiveDate.Date;
                var list = await orderPalletDataService.GetForDate(activeDate);

                return new BusinessLayerResponse<System.Collections.Generic.IEnumerable<OrderPallet>>
                {
                    Response = list
                };
            }
            catch (Exception ex)
            {
                // Any exception from the lookup comes back as the response's Error, so callers
                // must check it rather than catch.
                return new BusinessLayerResponse<System.Collections.Generic.IEnumerable<OrderPallet>> { Error = ex };
            }
        }
    }
}
