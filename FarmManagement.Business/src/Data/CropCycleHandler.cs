/*
 * Binds the shared synchronisation behaviour to crop cycles and adds a lookup of cycles by sector.
 * The typed local service is kept in its own field because the base handler holds its copy
 * privately and only as the generic interface.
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

public class CropCycleHandler : BaseDataHandler<CropCycle>
{
    private readonly ICropCycleDataService cropCycleDataService;

    public CropCycleHandler(
        ICropCycleOnlineService service,
        ICropCycleDataService cropCycleDataService,
        ApplicationViewState viewState,
        IAuthenticationHandler authenticationHandler,
        AccessControl accessControl
        ) : base(viewState, cropCycleDataService, service, authenticationHandler, Strings.Word_CropCycle)
    {
        this.cropCycleDataService = cropCycleDataService;
    }

    public async Task<BusinessLayerResponse<IEnumerable<CropCycle>>> GetBySector(string sectorId)
    {
        try
        {
            // The lookup reads the local store only, and any exception is returned in Error rather
            // than thrown.
            var response = await this.cropCycleDataService.GetBySector(sectorId);
            return new BusinessLayerResponse<IEnumerable<CropCycle>>()
            {
                Response = response
            };
        }
        catch(Exception ex)
        {
            return new BusinessLayerResponse<IEnumerable<CropCycle>>()
            {
                Error = ex
            };
        }
    }
}
