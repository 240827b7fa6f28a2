/*
 * Sector data is handled through BaseDataHandler, configured with the sector local and online
 * services, the authentication handler and the sector label. The class adds one lookup that
 * returns a location's sectors in display order. Errors are wrapped in a BusinessLayerResponse
 * rather than thrown.
 */
using FarmManagement.Business.Model;
using FarmManagement.Core;
using FarmManagement.Core.Language;
using FarmManagement.Models;
using FarmManagement.Models.Core;
using FarmManagement.Service.Interfaces.Authentication;
using FarmManagement.Service.Interfaces.CloudDb;
using FarmManagement.Service.Interfaces.LocalDb;

namespace FarmManagement.Business.Data;

public class HarvestSectorHandler: BaseDataHandler<HarvestSector>
{
    private readonly IHarvestSectorOnlineService service;
    private readonly ISectorDataService sectorDataService;
    private readonly ApplicationViewState applicationViewState;
    private readonly AccessControl accessControl;

    public HarvestSectorHandler(IHarvestSectorOnlineService service,
        ISectorDataService sectorDataService, ApplicationViewState applicationViewState,
        IAuthenticationHandler authenticationHandler, AccessControl accessControl) : base(applicationViewState,
        sectorDataService, service, authenticationHandler, Strings.Sector)
    {
        this.service = service;
        this.sectorDataService = sectorDataService;
        this.applicationViewState = applicationViewState;
        this.accessControl = accessControl;
    }

    public async Task<BusinessLayerResponse<IEnumerable<HarvestSector>>> GetByLocationId(string locationId)
    {
        try
        {
            var sectors = await sectorDataService.GetByLocationId(locationId);
            // Ascending by SortOrder, ties broken by Name descending: SortOrder 0 "C", 1 "A", 1
            // "B" come back as C, B, A. OrderBy is deferred, so the sort runs when the caller
            // enumerates Response.
            sectors = sectors.OrderBy(x => x.SortOrder).ThenByDescending(x => x.Name);
            
            return new BusinessLayerResponse<IEnumerable<HarvestSector>>
            {
                Response = sectors,
            };
        }
        catch (Exception e)
        {
            return new BusinessLayerResponse<IEnumerable<HarvestSector>>
            {
                Error = e,
            };
        }
    }
}
