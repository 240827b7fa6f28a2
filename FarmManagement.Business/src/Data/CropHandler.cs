/*
 * Binds the shared synchronisation and local-store behaviour to crop types, passing the crop local
 * store, online service and the crop label shown in sync progress messages to the base handler.
 */
using FarmManagement.Core;
using FarmManagement.Core.Language;
using FarmManagement.Models;
using FarmManagement.Models.Core;
using FarmManagement.Service.Interfaces.Authentication;
using FarmManagement.Service.Interfaces.CloudDb;
using FarmManagement.Service.Interfaces.LocalDb;

namespace FarmManagement.Business.Data;

public class CropHandler : BaseDataHandler<CropType>
{
    public CropHandler(
        ICropOnlineService service,
        ICropDataService cropDataService,
        IAuthenticationHandler authenticationHandler,
        ApplicationViewState viewState
        ) : base(viewState, cropDataService, service, authenticationHandler, Strings.Word_Crop)
    {
    }
}
