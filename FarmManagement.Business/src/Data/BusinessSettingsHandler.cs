/*
 * Binds the shared synchronisation and local-store behaviour to business settings, handing the
 * base handler the settings local and online services and the business label used in sync progress
 * messages. Every operation is inherited unchanged.
 */
using FarmManagement.Core.Language;
using FarmManagement.Models;
using FarmManagement.Models.Core;
using FarmManagement.Service.Interfaces.Authentication;
using FarmManagement.Service.Interfaces.CloudDb;
using FarmManagement.Service.Interfaces.LocalDb;

namespace FarmManagement.Business.Data;

public class BusinessSettingsHandler : BaseDataHandler<BusinessSettings>
{
    public BusinessSettingsHandler(
        IBusinessSettingsOnlineService businessSettingsService,
        IBusinessSettingsDataService localBusinessSettingsDataService,
        ApplicationViewState applicationViewState,
        IAuthenticationHandler authenticationHandler
        ) : base(applicationViewState, localBusinessSettingsDataService, businessSettingsService, authenticationHandler, Strings.Business)
    {
    }
}
