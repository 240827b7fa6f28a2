/*
 * Shipping action handler that adds nothing to the shared base data handler. Its constructor
 * passes the local and online plant shipping action services, the authentication handler and the
 * localized plant shipment word to the base class.
 */
using FarmManagement.Models.Plants;
using FarmManagement.Service.Interfaces.Authentication;
using FarmManagement.Service.Interfaces.CloudDb.Plants;
using FarmManagement.Service.Interfaces.LocalDb;
using FarmManagement.Core;
using FarmManagement.Models.Core;
using FarmManagement.Core.Language;

namespace FarmManagement.Business.Data.Plants
{
    public class PlantShippingHandler : BaseDataHandler<PlantShippingAction>
    {
        public PlantShippingHandler(ApplicationViewState applicationViewState, AccessControl accessControl, IPlantShippingActionDataService plantShippingActionDataService, IAuthenticationHandler authenticationHandler, IPlantShippingActionOnlineService plantShippingActionOnlineService) : 
            base(applicationViewState, plantShippingActionDataService, plantShippingActionOnlineService, authenticationHandler, Strings.Word_PlantShipment)
        {
        }
    }
}
