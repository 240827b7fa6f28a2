/*
 * Reads stock actions from the local store in three ways: by source id and stock type, by
 * reference id, and for the app's active date. Each result, or any caught exception, is wrapped in
 * a BusinessLayerResponse, so callers check Error instead of catching. General storage and cloud
 * behaviour comes from BaseDataHandler, which gets the local and online services and the localized
 * entity name.
 */
using FarmManagement.Business.Model;
using FarmManagement.Core.Language;
using FarmManagement.Models.Core;
using FarmManagement.Models.Plants;
using FarmManagement.Service.Interfaces.Authentication;
using FarmManagement.Service.Interfaces.CloudDb.Plants;
using FarmManagement.Service.Interfaces.LocalDb;


namespace FarmManagement.Business.Data.Plants
{
    public class StockActionHandler : BaseDataHandler<StockAction>
    {
        private readonly ApplicationViewState applicationViewState;
        private readonly IStockActionDataService stockActionDataService;

        public StockActionHandler(
            ApplicationViewState applicationViewState,
            Core.AccessControl accessControl,
            IStockActionDataService stockActionDataService,
            IAuthenticationHandler authenticationHandler,
            IStockActionOnlineService stockActionOnlineService) : base(applicationViewState, stockActionDataService, stockActionOnlineService, authenticationHandler, Strings.Word_StockAction)
        {
            this.applicationViewState = applicationViewState;
            this.stockActionDataService = stockActionDataService;
        }

        public async Task<BusinessLayerResponse<IEnumerable<StockAction>>> GetBySourceId(string sourceId, StockType type)
        {
            try
            {
                var result = await this.stockActionDataService.GetBySource(sourceId, type);

                return new BusinessLayerResponse<IEnumerable<StockAction>>()
                {
                    Response = result
                };
            }
            catch (Exception ex)
            {
                return new BusinessLayerResponse<IEnumerable<StockAction>>()
                {
                    Error = ex,
                };
            }
        }

        public async Task<BusinessLayerResponse<IEnumerable<StockAction>>> GetByReference(string id)
        {
            try
            {
                var result = await this.stockActionDataService.GetByReference(id);

                return new BusinessLayerResponse<IEnumerable<StockAction>>()
                {
                    Response = result
                };
            }
            catch (Exception ex)
            {
                return new BusinessLayerResponse<IEnumerable<StockAction>>()
                {
                    Error = ex,
                };
            }
        }

        public async Task<BusinessLayerResponse<IEnumerable<StockAction>>> GetForActiveDate(StockType type)
        {
            try
            {
                // Date drops the time of day, so an active date at 14:30 passes midnight of that
                // same day.
                var date = this.applicationViewState.ActiveDate.Date;
                var result = await this.stockActionDataService.GetForDate(date, type);

                return new BusinessLayerResponse<IEnumerable<StockAction>>()
                {
                    Response = result
                };
            }
            catch (Exception ex)
            {
                return new BusinessLayerResponse<IEnumerable<StockAction>>()
                {
                    Error = ex,
                };
            }
        }
    }
}
