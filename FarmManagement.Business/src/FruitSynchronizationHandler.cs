/*
 * Fruit synchronization handler that adds a full data sync on top of the base class's single-run
 * guard. It also offers data preparation and an upload-only path, and all three are forwarded to
 * FruitDataSynchronizationHandler.
 */
using FarmManagement.Business.Auth;
using FarmManagement.Business.Data;
using FarmManagement.Business.Synchronisation;
using FarmManagement.Core;
using System;
using System.Threading.Tasks;

namespace FarmManagement.Business
{
    public class FruitSynchronizationHandler : BaseSynchronizationHandler, IApplicationPartSynchronizationHandler
    {
        private readonly AuthenticationEngine authenticationEngine;
        private readonly ErrorLogHandler errorLogHandler;
        private readonly FruitDataSynchronizationHandler dataSynchronizationHandler;
        public FruitSynchronizationHandler(AuthenticationEngine authenticationEngine, ErrorLogHandler errorLogHandler, FruitDataSynchronizationHandler dataSynchronizationHandler) : base(authenticationEngine, dataSynchronizationHandler, errorLogHandler)
        {
            this.authenticationEngine = authenticationEngine;
            this.errorLogHandler = errorLogHandler;
            this.dataSynchronizationHandler = dataSynchronizationHandler;
        }

        /// <summary>
        /// Replaces the base no-op with the fruit data handler's own preparation.
        /// </summary>
        public override async Task PrepData()
        {
            await dataSynchronizationHandler.PrepData();
        }

        public async Task SynchronizeFullData(DateTime currentTime, Action<string>? callback = null)
        {
            // Silently does nothing when a run is already in progress.
            if (!HasCancelationToken())
            {
                var token = NewToken();

                // A null callback is replaced with an empty one so the full sync can always report
                // progress.
                if (callback == null) callback = (msg) => { };
                try
                {
                    await dataSynchronizationHandler.SynchronizeFullData(token, callback);
                }
                catch (Exception ex)
                {
                    await errorLogHandler.Log(ex);
                }
                // Always reached, since errors are logged rather than rethrown, so the handler
                // becomes idle again.
                ClearToken();
            }
        }
        /// <summary>
        /// Calls the data handler directly, outside the single-run guard, so it does not mark the
        /// handler busy.
        /// </summary>
        public async Task UploadDataOnly()
        {
            await dataSynchronizationHandler.UploadDataOnly();
        }
    }
}
