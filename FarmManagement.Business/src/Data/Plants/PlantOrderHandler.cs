/*
 * Plant order handler that wires the shared base data handler to plant orders. The constructor
 * gives the base class the local plant order data service, the online plant order service, the
 * authentication handler and the localized plant order word.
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
    public class PlantOrderHandler : BaseDataHandler<PlantOrder>
    {
        public PlantOrderHandler(ApplicationViewState applicationViewState, AccessControl accessControl, IPlantOrderDataService plantOrderDataService, IAuthenticationHandler authenticationHandler, IPlantOrderOnlineService plantOrderOnlineService) : 
            base(applicationViewState, plantOrderDataService, plantOrderOnlineService, authenticationHandler, Strings.Word_PlantOrder)
        {
        }
    }
}
