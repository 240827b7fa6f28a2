/*
 * Binds the shared local and online synchronisation behaviour to box types, giving the base
 * handler the box local store, online service and the box-type word shown in sync progress
 * messages.
 */
using FarmManagement.Core;
using FarmManagement.Core.Language;
using FarmManagement.Models;
using FarmManagement.Models.Core;
using FarmManagement.Service.Interfaces.Authentication;
using FarmManagement.Service.Interfaces.CloudDb;
using FarmManagement.Service.Interfaces.LocalDb;

namespace FarmManagement.Business.Data;

public class BoxHandler : BaseDataHandler<BoxType>
{
    public BoxHandler(
        IBoxOnlineService service,
        IBoxDataService boxService,
        ApplicationViewState applicationViewState,
        AccessControl accessControl,
        IAuthenticationHandler authenticationHandler
        ) : base(applicationViewState, boxService, service, authenticationHandler, Strings.Word_BoxType)
    {
    }
}
