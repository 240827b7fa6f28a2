/*
 * Drives the detail page for one selected work order. It keeps the order's list of assigned people
 * and the flags the page binds to, and it carries out the actions on that order: adding people,
 * registrations, breaks, starting and finishing. Load runs LoadData, which reads business
 * settings, rebuilds the people list through LoadWork and recomputes every flag in DoUpdateState.
 * Each action goes through a business handler and then updates the list through AddOrSortPerson or
 * AddAndSortPersons, usually followed by UpdateState. CurrentWorkOrder must be assigned before
 * Load or any action, because nearly every method dereferences it. Once a break is active,
 * breakTimer reloads the page when that break ends.
 */
using System.Collections.ObjectModel;
using System.Timers;
using CommunityToolkit.Maui.Core.Extensions;
using FarmManagement.Business;
using FarmManagement.Business.Data;
using FarmManagement.Business.Interfaces;
using FarmManagement.Business.Model;
using FarmManagement.Business.Helpers;
using FarmManagement.Core;
using FarmManagement.Core.DotNetExtensions;
using FarmManagement.Core.Language;
using FarmManagement.FruitApp.ViewModels.Helper;
using FarmManagement.Models;
using FarmManagement.Models.Core;
using FarmManagement.Service.Interfaces;
using FarmManagement.Views.Controls;
using FarmManagement.Views.PopUps;
using FarmManagement.Views.PopUps.Work;
using Microsoft.Maui.Graphics;

namespace FarmManagement.Views.Pages.Work
{
    public class MyWorkPageDetailsViewModel : FarmManagement.FruitApp.ViewModels.PageViewModel
    {
        /// <summary>
        /// Device-preference key that SetSortingPreferences reads, with "Number" as the default,
        /// and writes.
        /// </summary>
        private const string SortByConfigName = "SortWorkersBy";
        private readonly FarmManagement.Business.Data.WorkOrderHandler workOrderHandler;
        private readonly FarmManagement.Models.Core.ApplicationViewState applicationViewState;
        private readonly HarvestSectorHandler harvestSectorHandler;
        private readonly HarvestLocationHandler harvestLocationHandler;
        private readonly BusinessSettingsHandler businessSettingsService;
        private readonly HarvestOrderHandler harvestOrderHandler;
        private readonly FarmManagement.Business.Data.PersonDataHandler personDataHandler;
        private readonly FarmManagement.Business.Data.AccountDataHandler accountDataService;
        private readonly FarmManagement.Business.Data.WorkProcessor workOrderProcessor;
        private readonly FarmManagement.Business.Data.CropCycleHandler cropCycleHandler;
        private readonly FarmManagement.Business.Data.WorkOrderRegistrationHandler workOrderRegistrationHandler;
        private readonly FarmManagement.Business.Data.WorkOrderPersonHandler workOrderPersonHandler;
        private readonly FarmManagement.Business.Helpers.WorkOrderStatisticsBuilder workOrderStatisticsHandler;
        private readonly FarmManagement.Business.Data.BoxHandler boxHandler;
        private readonly FarmManagement.Business.Data.CropHandler cropHandler;
        private readonly FarmManagement.Core.INotificationCenter notificationCenter;
        private readonly FarmManagement.Core.IPopupHandler popupHandler;
        private readonly IDevicePreferenceHandler devicePreferenceHandler;
        private readonly FarmManagement.Business.SynchronizationEngine synchronizationEngine;

        private readonly FarmManagement.Business.Data.ErrorLogHandler errorLogHandler;
        private readonly FarmManagement.Core.IResourceColors resourceColors;

        /// <summary>
        /// Backing fields for the bound properties below; each setter raises a change notification.
        /// </summary>
        private bool hasTeam, showPause, canRegister;
        private string activeDate;
        private System.TimeSpan activeBreakEnd;
        /// <summary>
        /// WorkNotStarted is a plain field. DoUpdateState sets it at the end of a run, so any read
        /// earlier in the same run sees the value from the previous run.
        /// </summary>
        private bool showTeamControl, WorkNotStarted;
        /// <summary>
        /// Together these fold overlapping Load calls into one follow-up load; see Load.
        /// </summary>
        private bool loadInProgress, loadRequested;
        public string AmountLabel { get { return "kg"; } }

        public bool ShowPause
        {
            get { return showPause; }
            set { showPause = value; OnPropertyChanged(); }
        }

        public bool HasTeam
        {
            get { return hasTeam; }
            set { hasTeam = value; OnPropertyChanged(); }
        }

        public bool CanRegister
        {
            get { return canRegister; }
            set { canRegister = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// The mutable list behind Persons. It is changed only through the add, sort and remove
        /// methods in this class, and it is kept in sorted order so AddOrSortPerson can insert at a
        /// computed index.
        /// </summary>
        private RangeObservableCollection<FarmManagement.FruitApp.ViewModels.PersonWorkOrderViewModel> _persons { get; set; }
        /// <summary>
        /// Read-only view over _persons, created once in the constructor so bindings track every
        /// change made to _persons.
        /// </summary>
        public ReadOnlyObservableCollection<FarmManagement.FruitApp.ViewModels.PersonWorkOrderViewModel> Persons { get; set; }
        private string previousSelectedWorkOrderId { get; set; }
        public BusinessSettings Settings { get; private set; }

        public TimeSpan ActiveBreakEnd
        {
            get { return activeBreakEnd; }
            set { activeBreakEnd = value; OnPropertyChanged(); }
        }

        public string ActiveDate
        {
            get { return activeDate; }
            set
            {
                activeDate = value;
                OnPropertyChanged();
            }
        }

        public bool ShowTeamControl
        {
            get { return showTeamControl; }
            set { showTeamControl = value; OnPropertyChanged(); }
        }

        public Observable<bool> SelectedWorkActive { get; set; } = new Observable<bool>();
        public Observable<bool> HasPause { get; set; } = new Observable<bool>();
        public Observable<bool> ShowOptions { get; set; } = new Observable<bool>();
        public Observable<bool> CanStartWork { get; set; } = new Observable<bool>();
        public Observable<bool> CanAddMembers { get; set; } = new Observable<bool>();
        public Observable<bool> CanAddFavourites { get; set; } = new Observable<bool>();
        /// <summary>
        /// Shorthand for WorkOrderView.Value. The `WorkOrderView != null` checks in this class test
        /// the wrapper, which is created with the object, so they do not guard against an unset
        /// Value.
        /// </summary>
        internal FruitApp.ViewModels.WorkOrderReadView CurrentWorkOrder
        {
            get { return WorkOrderView.Value; }
            set { WorkOrderView.Value = value; }
        }

        /// <summary>
        /// Orders consulted by HasOpenWorkOrder, SelectNextWorkOrder, FinishPersonWorkOrder and
        /// CheckForChangesInActiveWork.
        /// </summary>
        public List<FruitApp.ViewModels.WorkOrderReadView> WorkOrders { get; set; } = new List<FruitApp.ViewModels.WorkOrderReadView>();

        /// <summary>
        /// System.Timers.Timer repeats at its interval until disabled. DoUpdateState disables it on
        /// every run and re-arms it only while a break is active.
        /// </summary>
        private System.Timers.Timer breakTimer { get; set; } = new System.Timers.Timer();
        public Observable<bool> CanFinish { get; set; } = new Observable<bool>();
        public Observable<bool> IsTeamLoaded { get; set; } = new Observable<bool>();
        public Observable<FruitApp.ViewModels.WorkOrderReadView> WorkOrderView { get; set; } = new Observable<FruitApp.ViewModels.WorkOrderReadView>();
        /// <summary>
        /// Cache of favourite people. GetFavourites fills it and then reuses it as long as it holds
        /// at least one entry.
        /// </summary>
        private List<Person> favourites = new List<Person>();

        /// <summary>
        /// Stores the injected handlers, hooks up the break timer in a disabled state and wraps
        /// _persons in the read-only Persons view.
        /// </summary>
        public MyWorkPageDetailsViewModel(WorkOrderHandler workOrderService, ApplicationViewState viewState, HarvestSectorHandler harvestSectorHandler, HarvestLocationHandler harvestLocationHandler, BusinessSettingsHandler businessSettingsService, HarvestOrderHandler harvestOrderHandler, FarmManagement.Business.Data.PersonDataHandler employeeDataService, FarmManagement.Business.Data.AccountDataHandler accountDataService, WorkProcessor workOrderProcessor, FarmManagement.Business.Data.CropCycleHandler cropCycleHandler, WorkOrderRegistrationHandler workOrderRegistrationHandler, FarmManagement.Business.Data.WorkOrderPersonHandler workOrderPersonHandler, FarmManagement.Business.Helpers.WorkOrderStatisticsBuilder workOrderStatisticsHandler, FarmManagement.Business.Data.BoxHandler boxHandler, FarmManagement.Business.Data.CropHandler cropHandler, INotificationCenter notificationCenter, IPopupHandler popupHandler, IDevicePreferenceHandler devicePreferenceHandler, SynchronizationEngine synchronizationEngine, FarmManagement.Business.Data.ErrorLogHandler errorLogHandler, IResourceColors resourceColors, ISafeDispatcher safeDispatcher) : base(safeDispatcher)
        {
            this.workOrderHandler = workOrderService;
            this.applicationViewState = viewState;
            this.harvestSectorHandler = harvestSectorHandler;
            this.harvestLocationHandler = harvestLocationHandler;
            this.businessSettingsService = businessSettingsService;
            this.harvestOrderHandler = harvestOrderHandler;
            this.personDataHandler = employeeDataService;
            this.accountDataService = accountDataService;
            this.workOrderProcessor = workOrderProcessor;
            this.cropCycleHandler = cropCycleHandler;
            this.workOrderRegistrationHandler = workOrderRegistrationHandler;
            this.workOrderPersonHandler = workOrderPersonHandler;
            this.workOrderStatisticsHandler = workOrderStatisticsHandler;
            this.boxHandler = boxHandler;
            this.cropHandler = cropHandler;
            this.notificationCenter = notificationCenter;
            this.popupHandler = popupHandler;
            this.devicePreferenceHandler = devicePreferenceHandler;
            this.synchronizationEngine = synchronizationEngine;
            this.errorLogHandler = errorLogHandler;
            this.resourceColors = resourceColors;

            breakTimer.Elapsed += BreakTimer_Elapsed;
            breakTimer.Enabled = false;

            _persons = new RangeObservableCollection<FruitApp.ViewModels.PersonWorkOrderViewModel>();
            Persons = new ReadOnlyObservableCollection<FruitApp.ViewModels.PersonWorkOrderViewModel>(_persons);
        }

        /// <summary>
        /// Elapsed fires on a thread-pool thread; ReloadFromAsync moves the reload onto the UI
        /// thread.
        /// </summary>
        void BreakTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            ReloadFromAsync();
        }

        /// <summary>
        /// Several Load calls made while one is running produce exactly one extra load after it
        /// finishes, not one load per call.
        /// </summary>
        public async Task Load()
        {
            if (loadInProgress)
            {
                loadRequested = true;
                return;
            }

            try
            {
                loadInProgress = true;
                // LoadData is not awaited, so this method returns before loading finishes and the
                // catch only sees synchronous failures; errors inside LoadData are logged by
                // LoadData itself. The continuation is dispatched to the UI thread, which owns the
                // bound state.
                LoadData().ContinueWith(t => Dispatcher.DispatchIfRequired(() =>
                {
                    loadInProgress = false;
                    UpdateState();
                    // Reset before the extra load, so several requests made during one load give a
                    // single reload.
                    if (loadRequested)
                    {
                        loadRequested = false;
                        Load();
                    }

                }));
            }
            catch (Exception ex)
            {
                await errorLogHandler.Log(ex);
            }
        }

        /// <summary>
        /// Resolves ids on the order into display strings by querying the handlers in sequence.
        /// Returns null for a null order, or when the order has no box id and its harvest order
        /// cannot be found. Settings must be loaded first, because the amount label comes from
        /// Settings.DefaultRegistrationType.
        /// </summary>
        public async Task<FruitApp.ViewModels.WorkOrderReadView> BuildViewModel(WorkOrder orderModel)
        {
            if (orderModel == null)
            {
                return null;
            }

            FruitApp.ViewModels.WorkOrderReadView readView = new FruitApp.ViewModels.WorkOrderReadView(resourceColors)
            {
                AmountLabel = RegistrationTypeLabelHelper.RegistrationTypeLabel(Settings.DefaultRegistrationType)
                ,
                Date = orderModel.Date,
                Id = orderModel.Id,
                RegistrationType = orderModel.RegistrationType,
                Order = orderModel,
                Closed = !orderModel.Open
            };

            // teamLeader
            readView.AssignedLeader = await GetLeaderById(orderModel);

            // box
            BoxType box;
            // The order's own box wins. Only when it has none is the box taken from the harvest
            // order.
            if (string.IsNullOrEmpty(orderModel.BoxId))
            {
                BusinessLayerResponse<HarvestOrder> harvestOrderResponse = await harvestOrderHandler.Get(orderModel.HarvestOrderId);
                if (harvestOrderResponse.Response == null)
                {
                    return null;
                }
                box = (await boxHandler.Get(harvestOrderResponse.Response.BoxId)).Response;
            }
            else
            {
                box = (await boxHandler.Get(orderModel.BoxId)).Response;
            }

            if (box != null)
            {
                readView.BoxId = box.Id;
                readView.Box = box.DisplayName;
            }

            BusinessLayerResponse<HarvestSector> sector = await harvestSectorHandler.Get(orderModel.SectorId);
            // If the sector is not found, the label is still built, with an empty name after the
            // prefix.
            readView.Sector = Strings.Sector + ": " + sector.Response?.Name;

            BusinessLayerResponse<HarvestLocation> location = await harvestLocationHandler.Get(sector.Response?.LocationId);
            readView.Location = location.Response?.Name;

            string cropId = string.Empty;
            string cropVarietyId = string.Empty;
            // The crop comes from the crop cycle when there is one. Otherwise, or when the cycle
            // yields no crop id, the sector's crop and variety are used. For example, an order
            // with an empty CropCycleId shows the sector's crop.
            if (!string.IsNullOrEmpty(orderModel.CropCycleId))
            {
                BusinessLayerResponse<CropCycle> cropCycleResponse = await cropCycleHandler.Get(orderModel.CropCycleId);
                if (cropCycleResponse.Response != null)
                {
                    cropId = cropCycleResponse.Response.CropId;
                    cropVarietyId = cropCycleResponse.Response.CropVarietyId;
                }
            }
            if (string.IsNullOrEmpty(cropId))
            {
                cropId = sector.Response?.CropId;
                cropVarietyId = sector.Response?.CropVarietyId;
            }

            // crop
            BusinessLayerResponse<CropType> crop = await cropHandler.Get(cropId);
            if (crop.Response != null)
            {
                readView.Fruit = crop.Response.Name;
                // The variety is looked up only within the resolved crop's varieties. If it is not
                // found, FruitVariety is left unset.
                CropVariety variety = crop.Response.CropVarieties.FirstOrDefault(c => c.Id == cropVarietyId);
                if (variety != null)
                {
                    readView.FruitVariety = variety.Name;
                }
            }
            readView.Started.Value = orderModel.Started;
            readView.Stopped.Value = orderModel.Stopped;
            readView.SetBackgroundColor();

            return readView;
        }

        /// <summary>
        /// IsLoaded is false while this runs and is set true at the end even after a failure. A
        /// failed settings read is thrown into the catch, so LoadWork and DoUpdateState are skipped
        /// for that run.
        /// </summary>
        private async Task LoadData()
        {
            IsLoaded = false;
            try
            {
                BusinessLayerResponse<BusinessSettings> settings = await businessSettingsService.GetFirstOrDefault();
                if (!settings.Success)
                {
                    throw settings.Error;
                }

                Settings = settings.Response;
                // Formats the date as two-digit day, two-digit month and four-digit year,
                // separated by hyphens.
                ActiveDate = applicationViewState.ActiveDate.ToString("dd-MM-yyyy");
                await LoadWork();
                DoUpdateState();
            }
            catch (Exception ex)
            {
                await errorLogHandler.Log(ex);
            }

            IsLoaded = true;
        }

        /// <summary>
        /// Rebuilds the whole people list for the current order. Each worker record is turned into
        /// a row one at a time. Rows that BuildViewModel rejects (a non-team record whose person
        /// cannot be found) are dropped. The rest are merged and sorted in a single
        /// AddAndSortPersons call.
        /// </summary>
        private async Task LoadWork()
        {
            if (WorkOrderView != null)
            {
                ClearPersons();
                BusinessLayerResponse<IEnumerable<PersonWorkOrder>> workers = await workOrderPersonHandler.GetByWorkOrder(CurrentWorkOrder.Id);
                List<FruitApp.ViewModels.PersonWorkOrderViewModel> models = new List<FruitApp.ViewModels.PersonWorkOrderViewModel>();
                foreach (PersonWorkOrder worker in workers.Response)
                {
                    FruitApp.ViewModels.PersonWorkOrderViewModel model = await BuildViewModel(worker, -1, CurrentWorkOrder.RegistrationType);
                    if(model != null)
                    {
                        models.Add(model);
                    }
                }
                AddAndSortPersons(models);
            }
        }

        /// <summary>
        /// Starts LoadData on the UI thread without awaiting it and without consulting
        /// loadInProgress. Used by the break timer and after a sort change.
        /// </summary>
        internal void ReloadFromAsync()
        {
            Dispatcher.DispatchIfRequired(() =>
            {
                var _ = LoadData();
            });
        }

        /// <summary>
        /// Rows in the incoming set replace existing rows with the same Id, and then the whole list
        /// is re-sorted. Sort order is: not-ended before ended (false sorts before true), then
        /// person rows before the team row, then name or employee number depending on
        /// CurrentWorkOrder.SortBy. For example, an active worker 12, the active team row and an
        /// ended worker 3 end up in the order 12, team, 3.
        /// </summary>
        public void AddAndSortPersons(IEnumerable<FruitApp.ViewModels.PersonWorkOrderViewModel> persons)
        {
            foreach (FruitApp.ViewModels.PersonWorkOrderViewModel p in _persons.Where(o => persons.Any(p => o.Id == p.Id)).ToList())
            {
                _persons.Remove(p);
            }

            List<FruitApp.ViewModels.PersonWorkOrderViewModel> personsResult = _persons.ToList();
            personsResult.AddRange(persons);
            // The list is cleared and refilled in one AddRange, so the bound view receives a bulk
            // change instead of one event per row.
            _persons.Clear();

            IOrderedEnumerable<FruitApp.ViewModels.PersonWorkOrderViewModel> sortedList = personsResult.OrderBy(p => p.PersonWorkOrder.Ended).ThenBy(p => p.IsTeam);
            if (CurrentWorkOrder.SortBy == "Name")
            {
                sortedList = sortedList.ThenBy(p => p.Name);
            }
            else
            {
                sortedList = sortedList.ThenBy(p => p.EmployeeNumber);
            }

            _persons.AddRange(sortedList);
        }

        /// <summary>
        /// Moves or adds one row without rebuilding the list. The row is taken out, a sorted copy
        /// that includes it is built, and it is inserted at its position in that copy. Because the
        /// rest of _persons is already sorted, that position is also correct in the live list. For
        /// example, if the sorted copy is A, P, B, C, then P goes in at index 1 between A and B.
        /// </summary>
        public void AddOrSortPerson(FruitApp.ViewModels.PersonWorkOrderViewModel person)
        {
            if (_persons.Contains(person))
            {
                _persons.Remove(person);
            }
            List<FruitApp.ViewModels.PersonWorkOrderViewModel> persons = Persons.ToList();
            persons.Add(person);
            IOrderedEnumerable<FruitApp.ViewModels.PersonWorkOrderViewModel> sortedList = persons.OrderBy(p => p.PersonWorkOrder.Ended).ThenBy(p => p.IsTeam);
            if (CurrentWorkOrder.SortBy == "Name")
            {
                sortedList = sortedList.ThenBy(p => p.Name);
            }
            else
            {
                sortedList = sortedList.ThenBy(p => p.EmployeeNumber);
            }

            int index = sortedList.ToList().IndexOf(person);
            _persons.Insert(index, person);
        }

        /// <summary>
        /// Removes the row and then rebuilds the list by inserting every remaining row again
        /// through AddOrSortPerson, which restores the sort order.
        /// </summary>
        public void RemovePerson(FruitApp.ViewModels.PersonWorkOrderViewModel person)
        {
            _persons.Remove(person);
            List<FruitApp.ViewModels.PersonWorkOrderViewModel> persons = Persons.ToList();
            _persons.Clear();
            foreach (FruitApp.ViewModels.PersonWorkOrderViewModel p in persons)
            {
                AddOrSortPerson(p);
            }
        }

        /// <summary>
        /// Counts only person rows that have not ended; the team row is ignored.
        /// </summary>
        public bool HasActivePersons()
        {
            return Persons.Any(p => !p.PersonWorkOrder.Ended && !p.IsTeam);
        }

        /// <summary>
        /// Unlike HasActivePersons, this includes the team row.
        /// </summary>
        public IEnumerable<FruitApp.ViewModels.PersonWorkOrderViewModel> ActivePersons()
        {
            return Persons.Where(p => !p.PersonWorkOrder.Ended);
        }

        public void ClearPersons()
        {
            _persons.Clear();
        }

        /// <summary>
        /// Logs any error without awaiting the log call, so the UI caller is not held up and does
        /// not see the exception.
        /// </summary>
        internal void UpdateState()
        {
            try
            {
                DoUpdateState();
            }
            catch (Exception ex)
            {
                errorLogHandler.Log(ex);
            }
        }

        /// <summary>
        /// Recomputes every bound flag from the current order, today's date, the order's breaks and
        /// the people list. When no order is set, all flags are turned off.
        /// </summary>
        private void DoUpdateState()
        {
            bool selectedWorkStarted = false;
            // Compares date parts only, so any time on ActiveDate does not affect the result.
            bool activeDateIsToday = applicationViewState.ActiveDate.Date == DateTime.Now.Date;

            // Disabled first so the timer runs after this method only if an active break re-arms
            // it below.
            breakTimer.Enabled = false;

            if (WorkOrderView != null)
            {
                // An order counts as started only when it has a positive start time and is also
                // active.
                selectedWorkStarted = CurrentWorkOrder.Started > TimeSpan.Zero && CurrentWorkOrder.Active;

                // The first active break on the order is taken as the current one.
                WorkOrderBreak activeBreak = CurrentWorkOrder.Order.Breaks.FirstOrDefault(b => b.IsActive);
                bool hasActiveBreak = CurrentWorkOrder.Order.Breaks.Any(b => b.IsActive && CurrentWorkOrder.Date == DateTime.Now.Date);
                ShowPause = activeDateIsToday && !HasPause.Value && !WorkNotStarted && SelectedWorkActive.Value && hasActiveBreak;
                if (activeBreak != null)
                {
                    ActiveBreakEnd = activeBreak.End;
                    // Rounds the break end up to the next whole minute by adding 60 minus the
                    // whole seconds. For example, 10:15:20 becomes 10:16:00. An end of exactly
                    // 10:15:00 also gets 60 added and shows 10:16:00.
                    ActiveBreakEnd += TimeSpan.FromSeconds(60 - ActiveBreakEnd.Seconds);
                    try
                    {
                        // The timer fires when the break ends, using the unrounded end. For
                        // example, with an end of 10:30 and a current time of 10:29, the interval
                        // is 60000 ms. Once the end has passed, it polls every 2 s until the break
                        // stops being active.
                        breakTimer.Interval = (activeBreak.End - DateTime.Now.TimeOfDay).TotalMilliseconds < 1 ? TimeSpan.FromSeconds(2).TotalMilliseconds : (activeBreak.End - DateTime.Now.TimeOfDay).TotalMilliseconds;
                        breakTimer.Enabled = true;
                    }
                    catch (Exception)
                    {
                        // The Interval setter rejects out-of-range values, for instance a distance
                        // larger than it accepts; a 2 s poll is used then.
                        breakTimer.Interval = TimeSpan.FromSeconds(2).TotalMilliseconds;
                        breakTimer.Enabled = true;

                    }
                }

                // A pause is shown as running only for a started order, on today's date, with an
                // active break.
                HasPause.Value = CurrentWorkOrder.IsStarted() && activeDateIsToday && activeBreak != null;
                // The pause button is offered only when no break is active and the order was
                // started and is active today.
                ShowPause = activeDateIsToday && activeBreak == null && selectedWorkStarted;
                // Options appear once the order is started or closed, or when its date is in the
                // past.
                ShowOptions.Value = CurrentWorkOrder.IsStarted() || CurrentWorkOrder.IsClosed() || CurrentWorkOrder.Date < DateTime.Now.Date;

                ShowTeamControl = !HasPause.Value && WorkOrderView != null;

                SelectedWorkActive.Value = selectedWorkStarted && activeDateIsToday;
                // This counts the team row as well, unlike HasActivePersons.
                HasTeam = Persons.Where(p => !p.PersonWorkOrder.Ended).Count() > 0;
                CanRegister = activeDateIsToday && CurrentWorkOrder.IsOpen();
                CanFinish.Value = !CurrentWorkOrder.IsClosed();
                WorkNotStarted = !CurrentWorkOrder.IsStarted();

                // Starting needs at least one person row; the team row alone is not enough.
                CanStartWork.Value = activeDateIsToday && !CurrentWorkOrder.IsStarted() && Persons.Any(p => !p.IsTeam);
                // Members can be added only today, outside a break, while the order is not closed.
                CanAddMembers.Value = activeDateIsToday && activeBreak == null && !CurrentWorkOrder.IsClosed();
                CanAddFavourites.Value = CanAddMembers.Value && HasNotAssignedFavourites();
            }
            else
            {
                CanFinish.Value = false;
                CanAddFavourites.Value = false;
                CanAddMembers.Value = false;
                HasPause.Value = false;
                ShowPause = false;
                ShowOptions.Value = false;
                this.showTeamControl = false;
                HasTeam = false;
                CanRegister = false;
                WorkNotStarted = false;
                CanStartWork.Value = false;
            }
        }

        /// <summary>
        /// True when any favourite id of the current user has no row at all in Persons. Ended rows
        /// count as assigned.
        /// </summary>
        private bool HasNotAssignedFavourites()
        {
            return applicationViewState.CurrentUser.Favourites.Any(f => !Persons.Any(p => p.PersonId == f));
        }

        /// <summary>
        /// Logs failures instead of throwing, so callers go on even if the start could not be
        /// saved.
        /// </summary>
        internal async Task EnsureWorkIsStarted(WorkOrder targetOrder = null)
        {
            try
            {
                await DoEnsureWorkIsStarted(targetOrder);
            }
            catch (Exception ex)
            {
                await errorLogHandler.Log(ex);
            }
        }

        /// <summary>
        /// Defaults to the current order. It does nothing when the order already has a start time,
        /// so calling it repeatedly is harmless. Otherwise it stamps the current time of day,
        /// processes the order and mirrors the start into the page's view when the target is the
        /// current order.
        /// </summary>
        private async Task DoEnsureWorkIsStarted(WorkOrder targetOrder = null)
        {
            if (targetOrder == null)
            {
                targetOrder = CurrentWorkOrder.Order;
            }

            if (targetOrder != null && targetOrder.Started == TimeSpan.Zero)
            {
                targetOrder.Started = DateTime.Now.TimeOfDay;
                await workOrderProcessor.Process(targetOrder, true);

                if (targetOrder.Id == CurrentWorkOrder.Id)
                {
                    WorkOrderView.Value.Started.Value = targetOrder.Started;
                }
            }
        }

        internal async Task AddDefaultTeam()
        {
            try
            {
                await DoAddDefaultTeam();
            }
            catch (Exception ex)
            {
                    await errorLogHandler.Log(ex);
            }
        }
        
        /// <summary>
        /// Loads the favourites once, looking up each favourite id of the current user. Ids whose
        /// person cannot be found are skipped. Later calls return the cached list while it is not
        /// empty.
        /// </summary>
        private async Task<IEnumerable<Person>> GetFavourites()
        {
            BusinessLayerResponse<Account> account = await accountDataService.GetCurrent();
            if (this.favourites.Count == 0 && account != null)
            {
                foreach (string favId in applicationViewState.CurrentUser.Favourites)
                {
                    BusinessLayerResponse<Person> employee = await personDataHandler.Get(favId);
                    if (employee.Response != null)
                    {
                        this.favourites.Add(employee.Response);
                    }
                }
            }

            return this.favourites;
        }

        /// <summary>
        /// Adds the user's favourites as the team. People already active in other work are filtered
        /// out, with a popup that names them, and anyone on vacation today is skipped. Each added
        /// person is marked as started when the order already has a start time. If the current
        /// account cannot be read, no one is added, but the state is still refreshed.
        /// </summary>
        private async Task DoAddDefaultTeam()
        {
            IsLoaded = false;
            var accountResult = await this.accountDataService.GetCurrent();
            if (accountResult.Success)
            {
                IEnumerable<Person> favourites = await GetFavourites();

                favourites = await RemoveAndNotifyBusyPeople(favourites);


                foreach (Person employee in favourites)
                {
                    if (!await HasVacation(employee))
                    {
                        BusinessLayerResponse<PersonWorkOrder> pwr = await workOrderPersonHandler.AddToWorkOrder(employee, CurrentWorkOrder.Id, CurrentWorkOrder.Started != TimeSpan.Zero);
                        FruitApp.ViewModels.PersonWorkOrderViewModel model = await BuildViewModel(pwr.Response, -1, CurrentWorkOrder.RegistrationType);
                        if (model != null)
                        {
                            AddOrSortPerson(model);
                        }
                    }
                }
            }

            UpdateState();
            IsLoaded = true;
        }

        /// <summary>
        /// Returns the people with no active assignment on the current order's date. When any of
        /// them are busy, one popup lists them, one per line, as "First Last-Sector". A busy person
        /// whose work order or sector cannot be resolved is still excluded but is not listed.
        /// </summary>
        private async Task<List<Person>> RemoveAndNotifyBusyPeople(IEnumerable<Person> people)
        {
            List<Person> result = new List<Person>();
            IEnumerable<PersonWorkOrder> busyWork = await workOrderPersonHandler.GetActive(WorkOrderView.Value.Date.Date);
            if (busyWork.Any())
            {
                BusinessLayerResponse<IEnumerable<HarvestSector>> sectors = await harvestSectorHandler.Get(false);
                BusinessLayerResponse<IEnumerable<WorkOrder>> workorders = await workOrderHandler.GetMyActiveWork();
                List<string> busyPeople = new List<string>();
                foreach (Person person in people)
                {
                    IEnumerable<PersonWorkOrder> busy = busyWork.Where(w => w.PersonId == person.Id);
                    if (busy.Any())
                    {
                        foreach (PersonWorkOrder worker in busy)
                        {
                            WorkOrder wo = workorders.Response.FirstOrDefault(w => w.Id ==  worker.WorkOrderId);
                            if (wo != null)
                            {
                                HarvestSector sector = sectors.Response.FirstOrDefault(s => s.Id == wo.SectorId);
                                if (sector != null)
                                {
                                    busyPeople.Add(person.FirstName + " " + person.LastName + "-" + sector.Name);
                                }
                            }
                        }
                    }
                    else
                    {
                        result.Add(person);
                    }
                }

                if (busyPeople.Any())
                {
                    // A single notification covers all busy people rather than one per person.
                    await popupHandler.Notify(Strings.Work_AlreadyWorkingCantAdd, string.Join(Environment.NewLine, busyPeople));
                }
            }
            else
            {
                result.AddRange(people);
            }

            return result;
        }

        /// <summary>
        /// Filters out busy people and then adds the rest one at a time. Each add can show the
        /// finish-time prompt for a past date.
        /// </summary>
        internal async Task TryAddPersons(IEnumerable<Person> result)
        {
            foreach (Person person in await RemoveAndNotifyBusyPeople(result) )
            {
                await AddPersonToWorkOrder(person);
            };
        }

        /// <summary>
        /// A vacation covers StartDate through StartDate plus Days minus 1, inclusive, compared
        /// with today's UTC date. For example, 3 days from day D covers D, D+1 and D+2. A vacation
        /// of 0 days never matches.
        /// </summary>
        private async Task<bool> HasVacation(Person person)
        {
            IEnumerable<PersonVacation> vacations = await this.personDataHandler.GetVacations(person.Id);
            return vacations.Where(v => v.StartDate.Date <= DateTime.UtcNow.Date && v.StartDate.Date.AddDays(v.Days - 1) >= DateTime.UtcNow.Date).Any();
        }

        /// <summary>
        /// Uses the container's time when it has one; otherwise it asks through GetFinishTime.
        /// Cancelling that prompt aborts without changes. A started order has every row finished at
        /// that time, gets Stopped set and is processed. An order that was never started is deleted
        /// instead. CheckIfWorkIsDone may call back into FinishOrder with the same container, so
        /// the time is not asked for again.
        /// </summary>
        internal async Task FinishOrder(FarmManagement.Core.ActionTimeContainer timeContainer = null)
        {
            if (timeContainer == null)
            {
                timeContainer = new FarmManagement.Core.ActionTimeContainer();
            }

            if (timeContainer.Time == null)
            {
                timeContainer.Time = await GetFinishTime();
            }

            if (timeContainer.Time == null)
            {
                return;
            }

            if (CurrentWorkOrder.IsStarted())
            {
                foreach (FruitApp.ViewModels.PersonWorkOrderViewModel person in Persons)
                {
                    await workOrderPersonHandler.FinishPersonsWork(person.PersonWorkOrder, timeContainer);
                }

                CurrentWorkOrder.Order.Stopped = timeContainer.Time.Value;
                await workOrderProcessor.Process(CurrentWorkOrder.Order, true);

                await CheckIfWorkIsDone(timeContainer);
            }
            else
            {
                await workOrderProcessor.DeleteWorkOrder(CurrentWorkOrder.Order.Id);
            }

            this.previousSelectedWorkOrderId = null;

            // Uploads without waiting. LoadWork then starts without being awaited, so this method
            // can return before the list is rebuilt.
            synchronizationEngine.UploadDataOnly();
            LoadWork();
        }

        internal async Task<bool> IsActiveInAnyWorkOrder(Person person)
        {
            BusinessLayerResponse<IEnumerable<PersonWorkOrder>> pwr = await workOrderPersonHandler.GetActiveForPerson(person.Id);
            return pwr.Response != null && pwr.Response.Any();
        }

        internal async Task AddPersonToWorkOrder(Person person)
        {
            await AddPersonToWorkOrder(CurrentWorkOrder.Id, person);
        }

        internal async Task AddPersonToWorkOrder(string id, string personId, bool startWork = false)
        {
            BusinessLayerResponse<Person> person = await personDataHandler.Get(personId);
            if (person != null && person.Response != null)
            {
                await AddPersonToWorkOrder(id, person.Response, startWork);
            }
        }

        /// <summary>
        /// Moves a person onto the given order. It asks for a time first (only for past dates) and
        /// returns if cancelled. Every other active assignment of that person is ended at that
        /// time, and matching rows in this list are updated and re-sorted. The new assignment
        /// counts as started when startWork is set or the order already has a start. A row is added
        /// here only when the target is the current order.
        /// </summary>
        internal async Task AddPersonToWorkOrder(string workOrderId, Person person, bool startWork = false)
        {
            FarmManagement.Core.ActionTimeContainer timeContainer = new FarmManagement.Core.ActionTimeContainer();
            timeContainer.Time = await GetFinishTime();
            if (timeContainer.Time == null)
            {
                return;
            }

            BusinessLayerResponse<IEnumerable<PersonWorkOrder>> previous = await workOrderPersonHandler.GetActiveForPerson(person.Id);
            foreach (PersonWorkOrder wo in previous.Response ?? Enumerable.Empty<PersonWorkOrder>())
            {
                BusinessLayerResponse<PersonWorkOrder> finishResult = await workOrderPersonHandler.FinishPersonsWork(wo  , timeContainer);
                if (finishResult.Response != null  )
                {
                    FruitApp.ViewModels.PersonWorkOrderViewModel model = Persons.FirstOrDefault(pw => pw.Id == finishResult.Response.Id);
                    if(model != null)
                    {
                        model.PersonWorkOrder = finishResult.Response;
                        AddOrSortPerson(model);
                    }
                }
            }

            BusinessLayerResponse<WorkOrder> workOrder = await workOrderHandler.Get(workOrderId);
            if (startWork && workOrder.Response != null)
            {
                await EnsureWorkIsStarted(workOrder.Response);
            }

            BusinessLayerResponse<PersonWorkOrder> pwr = await workOrderPersonHandler.AddToWorkOrder(person, workOrderId, startWork || workOrder.Response.Started != TimeSpan.Zero);

            if (workOrderId == CurrentWorkOrder.Id)
            {
                FruitApp.ViewModels.PersonWorkOrderViewModel model = await BuildViewModel(pwr.Response, -1, CurrentWorkOrder.RegistrationType);
                if(model != null)
                {
                    AddOrSortPerson(model);
                }
            }

            UpdateState();
        }

        private void RemovePerson(string personId)
        {
            FruitApp.ViewModels.PersonWorkOrderViewModel person = Persons.FirstOrDefault(p => p.PersonId == personId);
            if (person != null)
            {
                RemovePerson(person);
            }
        }

        /// <summary>
        /// Returns null for a null record, or for a non-team record whose person cannot be found.
        /// The team row gets the localized team name and employee number 0. Amount always comes
        /// from Kg, while the label follows the registration type.
        /// </summary>
        private async Task<FruitApp.ViewModels.PersonWorkOrderViewModel> BuildViewModel(PersonWorkOrder p, int i, RegistrationType registrationType)
        {
            if (p == null)
            {
                return null;
            }
            BusinessLayerResponse<Person> employee = await personDataHandler.Get(p.PersonId);
            if (employee.Response == null && !p.IsTeam)
            {
                return null;
            }
            double amount = p.Kg;
            string label = RegistrationTypeLabelHelper.RegistrationTypeLabel(registrationType);

            return new FruitApp.ViewModels.PersonWorkOrderViewModel()
            {
                PersonWorkOrder = p,
                AmountLabel = label,
                Name = p.IsTeam ? Strings.WorkPageTeamDescription : employee.Response?.Name,
                EmployeeNumber = p.IsTeam ? 0 : employee.Response?.EmployeeNumber ?? 0,
                Amount = { Value = amount },
            };
        }

        /// <summary>
        /// Only persists the flag. The cached favourites list in this class is left as it is.
        /// </summary>
        internal async Task ToggleFavourite(string personId, bool favourite)
        {
            await accountDataService.SetMyFavourite(personId, favourite);
        }

        /// <summary>
        /// Finishes the not-ended rows with the given record id at a single time. A row that the
        /// handler reports as deleted is removed; otherwise it is updated and re-sorted into the
        /// ended group. Finally it checks whether the whole order can now be finished, using the
        /// same time.
        /// </summary>
        internal async Task FinishPersonWorkOrder(string personOrderid)
        {
                FarmManagement.Core.ActionTimeContainer actionTimeContainer = new FarmManagement.Core.ActionTimeContainer();
                if (actionTimeContainer.Time == null)
                {
                    actionTimeContainer.Time = await GetFinishTime();
                }
                if (actionTimeContainer.Time == null)
                {
                    return ;
                }

                foreach (FruitApp.ViewModels.WorkOrderReadView workOrder in this.WorkOrders)
                {
                    List<FruitApp.ViewModels.PersonWorkOrderViewModel> targets = Persons.Where(p => p.Id == personOrderid && !p.PersonWorkOrder.Ended).ToList();
                    if (targets.Any())
                    {
                        foreach (FruitApp.ViewModels.PersonWorkOrderViewModel target in targets)
                        {
                        BusinessLayerResponse<PersonWorkOrder> result = await workOrderPersonHandler.FinishPersonsWork(target.PersonWorkOrder, actionTimeContainer);
                            if (result.Success && result.Response.IsDeleted)
                            {
                                RemovePerson(target);
                            }
                            else if (result.Success)
                            {
                                target.PersonWorkOrder = result.Response;
                                AddOrSortPerson(target);
                            }
                        }
                    }
                }
                await CheckIfWorkIsDone(actionTimeContainer);
        }

        /// <summary>
        /// For today or a future date, the current time of day is used without a prompt. For a past
        /// active date the user picks the time, and null means they cancelled.
        /// </summary>
        private async Task<TimeSpan?> GetFinishTime()
        {
            TimeSpan currentTime = DateTime.Now.TimeOfDay;
            if (applicationViewState.ActiveDate < DateTime.Now.Date)
            {
                FarmManagement.Views.Controls.TimePickerPopup popup = popupHandler.CreatePopup<TimePickerPopup>();
                popup.Initialize(Strings.Work_Finish_WhatTime);
                TimeSpan? time = await popup.ShowAsync<TimeSpan?>();
                if (time == null)
                {
                    return null;
                }
                currentTime = time.Value;
            }

            return currentTime;
        }

        /// <summary>
        /// Only person rows are checked. With no person rows, All is true, so the question is still
        /// asked. Returns true only when the user confirmed and the order was finished.
        /// </summary>
        public async Task<bool> CheckIfWorkIsDone(FarmManagement.Core.ActionTimeContainer finishTime)
        {
              // if all persons are finished we ask to finish the order
              if (CurrentWorkOrder.IsStarted() && !CurrentWorkOrder.IsClosed() )
              {
                  if (Persons.Where(p => !p.IsTeam).All(p => p.PersonWorkOrder.Ended))
                  {
                      if (await popupHandler.Confirm(Strings.FinishWork, string.Format(Strings.Work_WorkersFinished_FinishOrderQuestionFormat, CurrentWorkOrder.Location)))
                      {
                          await FinishOrder(finishTime);
                          return true;
                      }
                  }
              }
              return false;
        }

        internal bool HasOpenWorkOrder()
        {
            return WorkOrders.Any(w => w.Order.Open);
        }

        /// <summary>
        /// Prefers the directly assigned person. Otherwise it uses the person linked to the
        /// assigned account. Returns null when neither resolves.
        /// </summary>
        private async Task<string> GetLeaderById(WorkOrder orderModel)
        {
            if (!string.IsNullOrEmpty(orderModel.AssignedLeaderPersonId))
            {
                BusinessLayerResponse<Person> result = await personDataHandler.Get(orderModel.AssignedLeaderPersonId);
                if (result.Response != null)
                {
                    return result.Response?.Name;
                }
            }

            if (!string.IsNullOrEmpty(orderModel.AssignedLeaderId))
            {
                BusinessLayerResponse<Account> account = await accountDataService.Get(orderModel.AssignedLeaderId);
                    BusinessLayerResponse<Person> accountPerson = await personDataHandler.Get(account.Response?.PersonId);
                if (accountPerson.Response != null)
                {
                    return accountPerson.Response?.Name;
                }
            }

            return null;
        }

        /// <summary>
        /// For example, prefix "Start" with 07:05 gives "Start 07:05", and zero or a negative time
        /// gives "Start - ". The hh format shows only the hours component, so whole days are
        /// dropped.
        /// </summary>
        internal static string BuildTimeString(TimeSpan time, string prefix)
        {
            string result = prefix + " ";
            if (time > TimeSpan.Zero)
            {
                result += time.ToString(@"hh\:mm");
            }
            else
            {
                result += "- ";
            }
            return result;
        }

        internal async Task<Person> GetPerson(string personId)
        {
            return (await this.personDataHandler.Get(personId)).Response;
        }

        /// <summary>
        /// Only rows that have not ended count as being in the order.
        /// </summary>
        internal bool IsInCurrentWorkOrder(Person person)
        {
            if (person == null || WorkOrderView == null || Persons == null)
            {
                return false;
            }
            return Persons.Any(p => p != null && p.PersonId == person.Id && p.Ended.Value == false);
        }

        /// <summary>
        /// Sets the feedback on the order in memory only; SaveWorkOrder writes the order.
        /// </summary>
        internal void Feedback(SectorFeedback feedback)
        {
            CurrentWorkOrder.Order.SectorFeedback = feedback;
        }

        /// <summary>
        /// Starts any unstarted workers before saving. The registration is tied to the current
        /// order's box, sector and id, and gets today's date and time when its date is unset
        /// (MinValue). The view is updated only after a successful save, while the upload is
        /// triggered either way.
        /// </summary>
        internal async Task NewQuickRegistration(Registration registration, FruitApp.ViewModels.PersonWorkOrderViewModel order)
        {
            if (registration != null)
            {
                await StartAllWorkers();
                registration.BoxId = CurrentWorkOrder.BoxId;
                registration.SectorId = CurrentWorkOrder.Order.SectorId;
                if (registration.Date == DateTime.MinValue)
                {
                    registration.Date = DateTime.Now.Date;
                    registration.Time = DateTime.Now.TimeOfDay;
                }

                registration.WorkOrderId = CurrentWorkOrder.Id;
                BusinessLayerResponse<bool> saveResult = await workOrderProcessor.Process(registration, true);


                if (saveResult.Success == true)
                {
                    UpdateViewAndStatistics(registration, order);
                }

                synchronizationEngine.UploadDataOnly();
            }
        }

        /// <summary>
        /// Adds the registered amount to the row on the UI thread, rounded to 2 decimals, for
        /// example 10.25 plus 2.5 gives 12.75. Statistics are rebuilt in the background; their
        /// continuation refreshes the view on the UI thread and then starts a sync.
        /// </summary>
        private void UpdateViewAndStatistics(Registration registration, FruitApp.ViewModels.PersonWorkOrderViewModel order)
        {
            Dispatcher.DispatchIfRequired(() =>
            {
                if (order != null)
                {
                    double amount = order.Amount;
                    amount += registration.Amount;
                    order.Amount.Value = Math.Round(amount, 2);
                }
            });
            workOrderStatisticsHandler.BuildStatistics(this.CurrentWorkOrder.Order, false).ContinueWith(t =>
            {
                Dispatcher.DispatchIfRequired(() =>
                {
                    this.CurrentWorkOrder.UpdateViewStatisticValues();
                });
                synchronizationEngine.StartSyncNoCallback();
            });
        }

        /// <summary>
        /// Takes a snapshot of WorkOrders with ToArray, so the filter is not affected if the list
        /// changes while it runs. Returns true and shows a long message when any given id matches a
        /// loaded order.
        /// </summary>
        internal async Task<bool> CheckForChangesInActiveWork(IEnumerable<string> workOrderIds)
        {
            List<FruitApp.ViewModels.WorkOrderReadView> changedOrders = WorkOrders.ToArray().Where(o => workOrderIds.Contains(o.Id)).ToList();
            if (changedOrders.Any())
            {
                notificationCenter.Message("Work changes, Make sure to check the boxes and amount", MessageDuration.Long);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns null when the read fails.
        /// </summary>
        internal async Task<WorkOrder> GetWorkOrder(string id)
        {
            BusinessLayerResponse<WorkOrder> response = await workOrderHandler.Get(id);
            if (response.Success)
            {
                return response.Response;
            }
            return null;
        }

        /// <summary>
        /// Returns null when the read fails.
        /// </summary>
        internal async Task<HarvestOrder> GetWorkOrderHarvestOrder(string harvestOrderId)
        {
            BusinessLayerResponse<HarvestOrder> response = await harvestOrderHandler.Get(harvestOrderId);
            if (response.Success)
            {
                return response.Response;
            }
            return null;
        }

        /// <summary>
        /// Unstarted workers are started first so the break falls inside their work time. The end
        /// is a time of day, so it wraps at midnight: a 20-minute break from 23:50 ends at 00:10.
        /// </summary>
        internal async Task AddBreak(TimeSpan duration)
        {
            await StartAllWorkers();
            this.CurrentWorkOrder.Order.Breaks.Add(new WorkOrderBreak() { Start = DateTime.Now.TimeOfDay, End = DateTime.Now.Add(duration).TimeOfDay });
            await this.workOrderHandler.Save(this.CurrentWorkOrder.Order);
            UpdateState();
        }

        /// <summary>
        /// Breaks with no end, or an end still in the future, are closed at the current time. The
        /// order is saved once for each break closed.
        /// </summary>
        internal async Task EndBreak()
        {
            IEnumerable<WorkOrderBreak> breaks = this.CurrentWorkOrder.Order.Breaks.Where(b => b.End == TimeSpan.Zero || b.End > DateTime.Now.TimeOfDay);
            foreach (WorkOrderBreak b in breaks)
            {
                b.End = DateTime.Now.TimeOfDay;
                await this.workOrderHandler.Save(this.CurrentWorkOrder.Order);
            }
            UpdateState();
        }

        /// <summary>
        /// Its task fails when the save fails, so an awaiting caller sees the error.
        /// </summary>
        internal async Task SetVacation(string personId, DateTime date, int days)
        {
            PersonVacation vacation = new PersonVacation() { PersonId = personId, Days = days, StartDate = date };
            await personDataHandler.Save(vacation);
        }

        /// <summary>
        /// A start of zero or less means the row has not started. Assigning PersonWorkOrder to
        /// itself runs its setter again before the record is saved.
        /// </summary>
        internal async Task StartAllWorkers()
        {
            var toStart = this.Persons.Where(p => p.PersonWorkOrder.Start <= TimeSpan.Zero);
            foreach (var person in toStart)
            {
                    person.PersonWorkOrder.Start = DateTime.Now.TimeOfDay;
                person.PersonWorkOrder = person.PersonWorkOrder;
                    await workOrderPersonHandler.Save(person.PersonWorkOrder);
            }
        }

        internal bool HasWorkers()
        {
            return Persons.Any(p => !p.PersonWorkOrder.Ended);
        }

        /// <summary>
        /// Rebuilds statistics for each given order id, one after another.
        /// </summary>
        internal async void UpdateWorkOrderStatistics(IEnumerable<string> result)
        {
            foreach (var r in result)
            {
                BusinessLayerResponse<WorkOrder> workorder = await this.workOrderHandler.Get(r);
                if (workorder != null)
                    await this.workOrderStatisticsHandler.BuildStatistics(workorder.Response, false);
            }
        }

        internal async Task SaveWorkOrder()
        {
            if (WorkOrderView != null)
            {
                await workOrderProcessor.Process(CurrentWorkOrder.Order, true);
            }
        }

        /// <summary>
        /// Shows the popup preselected with the stored choice. The choice is saved, and the page
        /// reloaded, only when it changed.
        /// </summary>
        internal async Task SetSortingPreferences()
        {
            string sortSetting = this.devicePreferenceHandler.Get(SortByConfigName, "Number");
            SortingPreferencesPopup popup = this.popupHandler.CreatePopup<SortingPreferencesPopup>();
            popup.SortBy = this.devicePreferenceHandler.Get(SortByConfigName, "Number");
            await popup.ShowAsync();
            if (sortSetting != popup.SortBy)
            {
                this.devicePreferenceHandler.Set(SortByConfigName, popup.SortBy);
                ReloadFromAsync();
            }
        }

        /// <summary>
        /// After the order's start or stop is edited, people whose own start or end was within one
        /// minute of the old value follow the new one. Zero times are left alone. For example, with
        /// an old start of 07:00 and a new start of 06:45, a person who started at 07:00:30 moves
        /// to 06:45, while one who started at 07:05 keeps their time. When either time changed,
        /// every row is saved, not only the adjusted ones. Returns whether any row was adjusted.
        /// </summary>
        public async Task<bool> CorrectPersonTimesAfterEditWorkorderTimes(TimeSpan originalStart, TimeSpan originalEnd)
        {
            bool didFixes = false;
            if (this.CurrentWorkOrder.Order.Started != originalStart || this.CurrentWorkOrder.Order.Stopped != originalEnd)
            {
                foreach (FruitApp.ViewModels.PersonWorkOrderViewModel person in this.Persons)
                {
                    if (this.CurrentWorkOrder.Order.Started != originalStart && person.PersonWorkOrder.Start != TimeSpan.Zero)
                    {
                        TimeSpan delta = person.PersonWorkOrder.Start - originalStart;
                        if (Math.Abs(delta.TotalMinutes) < 1)
                        {
                            person.PersonWorkOrder.Start = this.CurrentWorkOrder.Order.Started;
                            didFixes = true;
                        }
                    }

                    if (this.CurrentWorkOrder.Order.Stopped != originalEnd && person.PersonWorkOrder.End != TimeSpan.Zero)
                    {
                        TimeSpan delta = person.PersonWorkOrder.End - originalEnd;
                        if (Math.Abs(delta.TotalMinutes) < 1)
                        {
                            person.PersonWorkOrder.End = this.CurrentWorkOrder.Order.Stopped;
                            didFixes = true;
                        }
                    }

                    await this.workOrderPersonHandler.Save(person.PersonWorkOrder);
                }
                
            }

            return didFixes;
        }

        /// <summary>
        /// Offers a choice only when at least two orders are unstopped, counting the current one.
        /// The list excludes the current order and labels each entry "Sector - Box". Returns the
        /// chosen id, or null when there is nothing to offer.
        /// </summary>
        internal async Task<string> SelectNextWorkOrder()
        {
            if (this.WorkOrders.Count(w => w.Stopped.Value == TimeSpan.Zero) >= 2)
            {
                ListPickerPopup popup = popupHandler.CreatePopup<ListPickerPopup>();
                var pickList = this.WorkOrders.Where(w => w.Id != this.CurrentWorkOrder.Id && w.Stopped.Value == TimeSpan.Zero).Select(w => new KeyValuePair<string, string>(w.Id, w.Sector + " - " + w.Box));
                popup.Initialize(Strings.ChooseNextWorkorder, pickList);
                return await popup.ShowAsync<string>();
            }

            return null;
        }

        /// <summary>
        /// After the user confirms, the person is moved with startWork set, which ends their
        /// current assignments and starts the target order if needed.
        /// </summary>
        internal async Task TrySelectNextSectorForPerson(string personId)
        {
            string nextOrderId = await this.SelectNextWorkOrder();
            if (!string.IsNullOrEmpty(nextOrderId))
            {
                FruitApp.ViewModels.WorkOrderReadView targetWorkorder = this.WorkOrders.FirstOrDefault(w => w.Id == nextOrderId);
                Person person = await this.GetPerson(personId);

                if (await this.popupHandler.Confirm("Confirm", string.Format(Strings.Work_MovePersonToSectorFormat, person.Name, targetWorkorder.Location, targetWorkorder.Sector)))
                {
                    await this.AddPersonToWorkOrder(targetWorkorder.Id, personId, true);
                }
            }
        }

        /// <summary>
        /// The team row cannot register before the order has started. Decimal input is allowed only
        /// for kilogram orders. For an ended row the registration is stamped with the current date
        /// and time. Otherwise NewQuickRegistration fills them only when the popup left the date
        /// unset.
        /// </summary>
        internal async Task MakeRegistration(FruitApp.ViewModels.PersonWorkOrderViewModel btnModel)
        {
            if (btnModel.IsTeam && CurrentWorkOrder.Started == TimeSpan.Zero)
            {
                return;
            }
            WorkRegistrationPopUp popup;

            popup = popupHandler.CreatePopup<WorkRegistrationPopUp>();

            popup.Model.Title = btnModel.Name;
            popup.Model.RegistrationTypeAllowsComma = CurrentWorkOrder.RegistrationType == RegistrationType.Kilogram;
            popup.Model.AmountIndicatorLabel = RegistrationTypeLabelHelper.RegistrationTypeLabel(CurrentWorkOrder.RegistrationType);

            Registration registration = await popup.ShowAsync<Registration>();
            if (registration != null)
            {
                // Starts the order on its first registration, so a registration never belongs to
                // an unstarted order.
                await EnsureWorkIsStarted();

                registration.RegistrationType = this.CurrentWorkOrder.RegistrationType;
                registration.PersonWorkOrderId = btnModel.Id;
                registration.PersonId = btnModel.PersonId;
                if (btnModel.PersonWorkOrder.Ended)
                {
                    registration.Date = DateTime.Now.Date;
                    registration.Time = DateTime.Now.TimeOfDay;
                }
                await this.NewQuickRegistration(registration, btnModel);
                UpdateState();
            }
        }

        /// <summary>
        /// Re-reads the order and passes it to the view's statistic values, unlike
        /// UpdateViewAndStatistics, which rebuilds the statistics first.
        /// </summary>
        internal async Task ReloadStatistics()
        {
            BusinessLayerResponse<WorkOrder> workOrder = await this.workOrderHandler.Get(CurrentWorkOrder.Id);
            CurrentWorkOrder.UpdateViewStatisticValues(workOrder.Response);
        }
    }
}
