/*
 * Keeps one sync-state record for each signed-in user under "syncState", keyed by the user's
 * AuthId, and uses BasicDataservice for saving and reading.
 */
using System;
using Firebase.Database;
using Firebase.Database.Query;
using FarmManagement.Firebase.DbModels;
using FarmManagement.Firebase.DbModels.Builder;
using FarmManagement.Models;
using FarmManagement.Models.Core;
using FarmManagement.Service.Interfaces.CloudDb;
using System.Threading.Tasks;

namespace FarmManagement.Firebase.Services
{
    public class SyncStateDataService : BasicDataservice<FirebaseModel, CanBeSyncronized>, ISyncStateDataService
    {
        private readonly ApplicationViewState viewState;

        public SyncStateDataService(ApplicationViewState viewState, FirebaseDatabaseConnection firebaseDatabaseClient,
          FirebaseViewModelBuilder firebaseViewModelBuilder) : base(firebaseDatabaseClient, firebaseViewModelBuilder)
        {
            this.viewState = viewState;
        }

        protected async override Task<ChildQuery> OpenDb(CanBeSyncronized item = null)
        {
            return await firebaseDatabaseClient.OpenDb("syncState");
        }

        public async Task<CanBeSyncronized> GetState()
        {
            // Saves a record whose Id is the user's AuthId before reading. CurrentUser must be
            // non-null here and in the read below, or a NullReferenceException is thrown.
            await this.Save(new CanBeSyncronized() { Id = this.viewState.CurrentUser.AuthId }, false);
            var db = await OpenDb();
            // Reads the child named after the same AuthId, so the lookup targets the record that
            // was just saved.
            return await this.DoGetFirstOrDefault(
              db.Child(viewState.CurrentUser.AuthId));
        }
    }
}
