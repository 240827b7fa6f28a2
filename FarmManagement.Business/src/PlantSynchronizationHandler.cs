/*
 * Plant synchronization handler that runs a full sync as a date-ranged sync over the last year
 * through the base class's SynchronizeData. Upload-only requests are forwarded to
 * PlantDataSynchronizationHandler.
 */
using FarmManagement.Business.Auth;
using FarmManagement.Business.Data;
using FarmManagement.Business.Synchronisation;
using FarmManagement.Core;
using System;
using System.Threading.Tasks;

namespace FarmManagement.Business
{
    public class PlantSynchronizationHandler : BaseSynchronizationHandler, IApplicationPartSynchronizationHandler
    {
        private readonly PlantDataSynchronizationHandler dataSynchronizationHandler;

        public PlantSynchronizationHandler(AuthenticationEngine authenticationEngine, PlantDataSynchronizationHandler dataSynchronizationHandler, ErrorLogHandler errorLogHandler, IApplicationControl applicationControl, INetworkState networkState) : base(authenticationEngine, dataSynchronizationHandler, errorLogHandler)
        {
            this.dataSynchronizationHandler = dataSynchronizationHandler;
        }

        public async Task SynchronizeFullData(DateTime currentTime, Action<string>? callback = null)
        {
            if (!HasCancelationToken())
            {
                // Prefixes each progress message with its day formatted as day-month-year and a
                // dash; messages are dropped when no callback was given.
                Action<string, DateTime> func = (msg, day) =>
                {
                    if(callback != null) callback(day.ToString("dd-MM-yyyy") + " - " + msg);
                };
                // The window starts one year before the local clock's now, independent of
                // currentTime, and the returned end time is discarded.
                await this.SynchronizeData(currentTime, DateTime.Now.AddYears(-1), func);
            }
        }

        public async Task UploadDataOnly()
        {
            // Bypasses the single-run guard, so it neither checks nor sets the busy state.
            await dataSynchronizationHandler.UploadDataOnly();
        }
    }
}
