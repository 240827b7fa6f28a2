/*
 * Binds the shared synchronisation and local-store behaviour to harvest locations, giving the base
 * handler the location local store, online service and the location label used in sync progress
 * messages.
 */
using FarmManagement.Core.Language;
using FarmManagement.Models;
using FarmManagement.Models.Core;
using FarmManagement.Service.Interfaces.Authentication;
using FarmManagement.Service.Interfaces.CloudDb;
using FarmManagement.Service.Interfaces.LocalDb;

namespace FarmManagement.Business.Data;

public class HarvestLocationHandler : BaseDataHandler<HarvestLocation>
{
    public HarvestLocationHandler(IHarvestLocationOnlineService service,
        IHarvestLocationDataService harvestLocationDataService,
        ApplicationViewState applicationViewState,
        IAuthenticationHandler authenticationHandler
        ) : base(applicationViewState, harvestLocationDataService, service, authenticationHandler, Strings.Location)
    {
    }
}
