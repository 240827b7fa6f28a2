/*
 * Drives the main page's sync status: Load counts unsynchronized stock actions, formats the last
 * sync time and, on the first load, runs a full or default sync before loading again. IsLoaded
 * doubles as an idle flag that Load, Sync and the synchronize command set and check. Load requests
 * arriving while it is false are remembered and replayed once, while Sync calls made then are
 * skipped. Sync progress messages flow through AppendLog into a short Log list that is cleared
 * when a sync finishes.
 */
using CommunityToolkit.Maui.Core;
using FarmManagement.AppViewModels;
using FarmManagement.Business;
using FarmManagement.Business.Auth;
using FarmManagement.Business.Data;
using FarmManagement.Business.Data.Plants;
using FarmManagement.Core;
using FarmManagement.Models;
using FarmManagement.Models.Core;
using FarmManagement.MauiShared;
using FarmManagement.Models.Plants;
using FarmManagement.PlantsApp.ViewModels;
using FarmManagement.Plants.Views;
using Microsoft.Maui.Controls;
using System.Windows.Input;
using Command = Microsoft.Maui.Controls.Command;

namespace FarmManagement.Plants.Views.Pages
{
    public class MainPageViewModel : BasicViewModel
	{
		private IPopupHandler popupHandler;

        private readonly FarmManagement.Models.Core.ApplicationViewState applicationViewState;
		private readonly FarmManagement.Business.SynchronizationEngine synchronizationEngine;
		private readonly FarmManagement.Business.Data.PersonDataHandler personDataHandler;
		private readonly AccountDataHandler accountDataHandler;
		private readonly StockActionHandler stockActionHandler;
		private readonly AuthenticationEngine authenticationEngine;


		private int _unsynchronizedRegistrationCount;
		private string _lastSyncTime;
		private bool _showRegistrationInfo = false;
		public int UnsynchronizedRegistrationCount
		{
			get => _unsynchronizedRegistrationCount;
			set
			{
				_unsynchronizedRegistrationCount = value;

                // Keeps NeedsSync in step with the count: any value above zero means there is
                // something to upload.
                NeedsSync = value > 0;

				OnPropertyChanged();
			}
		}
		private bool needsSync;
		public bool NeedsSync 
		{ 
			get => needsSync; 
			set
			{
				needsSync = value;
				OnPropertyChanged();
			}
		}
		public bool ShowRegistrationInfo
		{
			get => _showRegistrationInfo;
			set
			{
				_showRegistrationInfo = value;
				OnPropertyChanged();
			}
		}

		public ICommand SynchronizeCommand { get; set; }

		public string LastSyncTime
		{
			get => _lastSyncTime;
			set
			{
				_lastSyncTime = value;
				OnPropertyChanged();
			}
		}

		public RangeObservableCollection<PickerChangeDateViewModel> TeamLeaderData { get; set; } = new RangeObservableCollection<PickerChangeDateViewModel>();

		public RangeObservableCollection<string> Log { get; set; } = new RangeObservableCollection<string>();

		private bool IsFirstLoad { get; set; } = true;
		private bool _showPickerInfo;

		public MainPageViewModel(
			IPopupHandler popupHandler,
            FarmManagement.Models.Core.ApplicationViewState applicationViewState,
			FarmManagement.Business.SynchronizationEngine synchronizationEngine,
			FarmManagement.Business.Data.PersonDataHandler personDataHandler,
			AccountDataHandler accountDataHandler,
			StockActionHandler stockActionHandler,
			AuthenticationEngine authenticationEngine
		)
		{
			// Starts idle so the first Load is not mistaken for one already in progress.
			IsLoaded = true;

			this.popupHandler = popupHandler;

			this.applicationViewState = applicationViewState;
			this.synchronizationEngine = synchronizationEngine;
			this.personDataHandler = personDataHandler;
			this.accountDataHandler = accountDataHandler;
			this.stockActionHandler = stockActionHandler;
			this.authenticationEngine = authenticationEngine;

			SynchronizeCommand = new Command(
				async () =>
				{
					try
					{
						await Sync();
						await Load();
                    }
                    catch (Exception)
					{
                        // Clears the busy state after a failed sync or load so later requests are
                        // not blocked.
                        IsLoaded = true;
                    }
				},
				() => true
			);
		}

        private bool reloadRequested = false;
		internal async Task Load()
		{
            // While busy, the request is only recorded and replayed when a Load next finishes.
            if (!IsLoaded)
			{
				reloadRequested = true;
				return;
			}

            IsLoaded = false;

			try
			{
				UnsynchronizedRegistrationCount = (await stockActionHandler.GetUnSynchronized()).Count();

				// Shows only the time when the last data sync happened today, otherwise the date
				// as well.
				LastSyncTime = applicationViewState.Session.DataSychronizedTime.Date == DateTime.Now.Date ?
					applicationViewState.Session.DataSychronizedTime.ToString("HH:mm:ss") :
					applicationViewState.Session.DataSychronizedTime.ToString("dd-MM-yyy HH:mm:ss");

				ShowRegistrationInfo = UnsynchronizedRegistrationCount > 0;

				// On the first load with upload sync enabled, IsLoaded is set back to true so
				// Sync's idle check passes, and the recursive Load afterwards refreshes the
				// counts. With upload sync disabled the first-load flag stays set, so this check
				// repeats on later loads.
				if (IsFirstLoad)
				{
					if (!EnvironmentSettings.DisableUploadSync)
					{
						IsFirstLoad = false;
						IsLoaded = true;

						if (applicationViewState.ShouldDoFullDataSync())
							await DoFullSync();
						else
							await Sync();

						await Load();
					}
				}
			}
			catch (Exception e)
			{
				await popupHandler.Notify("error", e.Message);
			}

			// Reached after both success and a reported error, restoring the idle state.
			IsLoaded = true;

			if (reloadRequested)
			{
				reloadRequested = false;
				await Load();
			}
		}

		private async Task Sync()
		{
			// Does nothing when busy; unlike Load, the call is not queued.
			if (IsLoaded)
			{
                try
				{
					IsLoaded = false;

					if (applicationViewState.ShouldDoFullDataSync())
					{
						await DoFullSync();
						// The finally block still runs after this return, restoring IsLoaded.
						return;
					}
					else
						await DoSync();
				}
				catch (Exception e)
				{
					await popupHandler.Notify("error", e.Message);
				}
				finally
				{
                    IsLoaded = true;
                }
            }
		}
		private async Task DoFullSync()
		{
			// AppendLog receives progress messages; if the sync throws, the Clear below is skipped
			// and the log stays as it is.
			await synchronizationEngine.StartFullSync(AppendLog);

			Log.Clear();
		}

		private async Task DoSync()
		{
			await synchronizationEngine.StartDefaultSync(AppendLog);

			Log.Clear();
		}
		/// <summary>
		/// Keeps the five newest messages, newest first: with [d,c,b,a,z] and new message e it
		/// keeps [d,c,b,a] and inserts e, giving [e,d,c,b,a].
		/// </summary>
		private void AppendLog(string message)
		{
			var lastMessages = Log.Take(4).ToList();

			Log.Clear();
			lastMessages.Insert(0, message);
			Log.AddRange(lastMessages);
		}



		internal async Task ReloadData()
		{
			// Every stored sync time marker is reset to its minimum so the following Sync and Load
			// see no earlier sync times.
			applicationViewState.Session.RawRegistrationSyncTime = DateTime.MinValue;
			applicationViewState.Session.RawPersonWorkSyncTime = DateTime.MinValue;
			applicationViewState.Session.RawWorkOrderSyncTime = DateTime.MinValue;
			applicationViewState.Session.DataSychronizedTime = DateTime.MinValue;
			applicationViewState.Session.SychronizedTime = DateTime.MinValue;

			await Sync();

			await Load();
		}
	}

	/// <summary>
	/// Row model with a name and a date text that raise change notifications; Id and DateTime do
	/// not.
	/// </summary>
	public class PickerChangeDateViewModel : BasicViewModel
	{
		private string name;
		private string date;
		public string Id { get; set; }
		public string Name
		{
			get => name; set
			{
				name = value;
				OnPropertyChanged();
			}
		}
		public string Date
		{
			get => date; set
			{
				date = value;
				OnPropertyChanged();
			}
		}
		public DateTime DateTime { get; internal set; }
	}
}
