/*
 * Registers the app with a tenant. The company id and token go to ITenantSetupService. A non-null
 * reply has its tenant name, API URL and API key copied into the shared session, which is then
 * saved locally without cloud sync. Returns true only in that case and false when the reply is
 * null. viewState.Session must be non-null when a reply arrives.
 */
using FarmManagement.Models.Authentication;
using FarmManagement.Models.Core;
using FarmManagement.Service.Interfaces.Authentication;
using FarmManagement.Service.Interfaces.LocalDb;


namespace FarmManagement.Business.Auth
{
    public class SetupHandler
    {
        private readonly ITenantSetupService setupService;
        private readonly ApplicationViewState viewState;
        private readonly ISessionDataService sessionDataService;

        public SetupHandler(ITenantSetupService setupService, ApplicationViewState viewState, ISessionDataService sessionDataService)
        {
            this.setupService = setupService;
            this.viewState = viewState;
            this.sessionDataService = sessionDataService;
        }

        public async Task<bool> Setup(string companyId, string companyToken)
        {
            var response = await this.setupService.Setup(companyId, companyToken);

            if (response != null)
            {
                this.viewState.Session.TenantName = response.TenantName;
                this.viewState.Session.TenantApiUrl = response.TenantApiUrl;
                this.viewState.Session.TenantApiKey = response.TenantApiKey;

                await sessionDataService.Save(viewState.Session, sync: false);

                return true;
            }

            return false;
        }
    }
}
