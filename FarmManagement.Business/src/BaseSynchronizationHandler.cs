/*
 * Base for synchronization handlers that allows one run at a time per instance and lets that run
 * be cancelled. A run is in progress while currentCancelationToken is set. NewToken swaps in a
 * fresh CancellationTokenSource and marks the handler busy, the run passes the token to the data
 * synchronization handler, and ClearToken marks it idle again. StopAll cancels the current source,
 * and Dispose does the same.
 */
using FarmManagement.Business.Auth;
using FarmManagement.Business.Data;
using FarmManagement.Business.Model;
using FarmManagement.Business.Synchronisation;
using FarmManagement.Core;
using FarmManagement.Models;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace FarmManagement.Business
{
    public abstract class BaseSynchronizationHandler : IDisposable
    {
        private CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
        /// <summary>
        /// Non-null only while a run is in progress; IsBusy reads this, not the source's
        /// cancellation state.
        /// </summary>
        private CancellationToken? currentCancelationToken = null;
        private bool disposedValue;
        private readonly AuthenticationEngine authenticationEngine;
        private readonly DataSynchronizationHandlerBase dataSynchronizationHandler;
        private readonly ErrorLogHandler errorLogHandler;

        protected BaseSynchronizationHandler(AuthenticationEngine authenticationEngine, DataSynchronizationHandlerBase dataSynchronizationHandler, ErrorLogHandler errorLogHandler)
        {
            this.authenticationEngine = authenticationEngine;
            this.dataSynchronizationHandler = dataSynchronizationHandler;
            this.errorLogHandler = errorLogHandler;
        }
        /// <summary>
        /// Does nothing unless a subclass overrides it.
        /// </summary>
        public virtual async Task PrepData()
        {
            await Task.CompletedTask;
        }

        public void StopAll()
        {
            cancellationTokenSource?.Cancel();
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    StopAll();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Lad være med at fjerne denne kode. Placer oprydningskoden i metoden "Dispose(bool disposing)"-metoden
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        public bool IsBusy()
        {
            return HasCancelationToken();
        }

        protected bool HasCancelationToken()
        {
            return currentCancelationToken != null;
        }

        internal void ClearToken()
        {
            currentCancelationToken = null;
        }

        internal CancellationToken NewToken()
        {
            currentCancelationToken = null;
            // The previous source is disposed and replaced, so a later StopAll cancels only the
            // newest run's token.
            cancellationTokenSource.Dispose();
            cancellationTokenSource = new CancellationTokenSource();
            var newToken = cancellationTokenSource.Token;
            currentCancelationToken = newToken;
            return newToken;
        }

        public async Task<DateTime?> SynchronizeData(DateTime currentTime, DateTime? from = null, Action<string, DateTime>? callback = null)
        {
            // Returns null at once when another run is in progress.
            if (!HasCancelationToken())
            {
                var token = NewToken();

                // An empty callback stands in for a missing one so the batch can always call it.
                if (callback == null) callback = (msg, day) => { };
                // If the batch throws, the error is logged and the caller gets currentTime back as
                // the end time.
                DateTime syncEnd = currentTime;
                try
                {
                    syncEnd = await dataSynchronizationHandler.SynchronizeDataBatch(currentTime, token, from, callback, 20);
                }
                catch (Exception ex)
                {
                    await errorLogHandler.Log(ex);
                }
                // Reached after both success and a logged failure, so the handler is marked idle
                // again either way.
                ClearToken();
                return syncEnd;
            }
            return null;
        }
    }
}
