/*
 * Backs a popup for editing a work order's start and stop times and its breaks. SetInfo copies a
 * WorkOrder into the bound properties and keeps a reference to it. AddBreak and RemoveBreak edit
 * both that order's breaks and the displayed Breaks list. PrepareForSave offers to move
 * early-morning times forward twelve hours, then writes Start, End and Breaks back to the order. A
 * zero TimeSpan means an unset time.
 */
using FarmManagement.AppViewModels;
using FarmManagement.Core;
using FarmManagement.Core.DotNetExtensions;
using FarmManagement.Core.Language;
using FarmManagement.Models;
using FarmManagement.Models.Core;

namespace FarmManagement.Views.PopUps;

public class WorkOrderConfigurationPopupViewModel : BasicViewModel
{
    private TimeSpan start;
    private TimeSpan end;
    private string sectorInfo;
    /// <summary>
    /// Set only by SetInfo; AddBreak, RemoveBreak and PrepareForSave dereference it, so SetInfo
    /// must run first.
    /// </summary>
    private WorkOrder WorkOrder;
    private bool ended;
    private readonly ApplicationViewState applicationViewState;
    private readonly IPopupHandler popupHandler;

    public TimeSpan Start
    {
        get => start;
        set
        {
            // While End is zero any start is kept; otherwise it is capped at End, e.g. with End
            // 16:00 a start of 17:00 becomes 16:00.
            start = End == TimeSpan.Zero ? value : value > End ? End : value;
            OnPropertyChanged(nameof(Start));
        }
    }

    public TimeSpan End
    {
        get => end;
        set
        {
            // Zero is always accepted as no stop time; any other value is raised to at least
            // Start, e.g. with Start 08:00 an end of 07:30 becomes 08:00.
            end = value == TimeSpan.Zero ? value : value < Start ? Start : value;
            OnPropertyChanged(nameof(End));
        }
    }

    public string SectorInfo
    {
        get => sectorInfo;
        set
        {
            sectorInfo = value;
            OnPropertyChanged(nameof(SectorInfo));
        }
    }

    public bool Ended
    {
        get => ended;
        set
        {
            ended = value;
            OnPropertyChanged(nameof(Ended));
        }
    }
    public Observable<bool> CanChangeEnd { get; set; } = new();
    public RangeObservableCollection<WorkOrderBreak> Breaks { get; set; } = new();

    public WorkOrderConfigurationPopupViewModel(ApplicationViewState applicationViewState, IPopupHandler popupHandler)
    {
        this.applicationViewState = applicationViewState;
        this.popupHandler = popupHandler;
    }

    internal void SetInfo(WorkOrder order, string description)
    {
        // Start is assigned before End, so End's clamp compares against the new start.
        Start = order.Started;
        End = order.Stopped;
        SectorInfo = description;
        // The order counts as ended once it has a stop time or its date is before today.
        Ended = order.Stopped != TimeSpan.Zero || order.Date.Date < DateTime.Now.Date;

        WorkOrder = order;
        Breaks.Clear();
        // Newest break first, which AddBreak keeps by inserting at index 0.
        Breaks.AddRange(order.Breaks.OrderByDescending(w => w.Start));

        // End is editable for admins, for orders that already have a stop time, or for orders
        // dated before today.
        CanChangeEnd.Value = applicationViewState.CurrentUser.IsAdmin || End != TimeSpan.Zero || order.Date < DateTime.Now.Date;
    }

    internal void AddBreak()
    {
        // Only one active break at a time; a call while one is active does nothing.
        if (!Breaks.Any(b => b.IsActive))
        {
            WorkOrderBreak @break = new()
            {
                Start = DateTime.Now.TimeOfDay
            };
            WorkOrder.Breaks.Add(@break);
            Breaks.Insert(0, @break);
        }
    }

    internal void RemoveBreak(WorkOrderBreak breakModel)
    {
        WorkOrder.Breaks.Remove(breakModel);
        Breaks.Remove(breakModel);
    }

    internal async Task PrepareForSave()
    {
        // Times before 06:00 are offered a twelve-hour shift, e.g. 05:30 to 17:30. The accepted
        // Start shift is applied after End's, so its clamp compares against the shifted End.
        bool updateStart = false;
        if (Start != TimeSpan.Zero && Start.Hours < 6)
        {
            string startFormat = "hh\\:mm";
            string from = Start.ToString(startFormat);
            string to = Start.Add(TimeSpan.FromHours(12)).ToString(startFormat);
            updateStart = await popupHandler.QuestionPopup(string.Format(Strings.Warning_WorkOrderStartAtNightFormat, from, to));
        }

        if (End != TimeSpan.Zero && End.Hours < 6)
        {
            string endFormat = "hh\\:mm";
            string from = End.ToString(endFormat);
            string to = End.Add(TimeSpan.FromHours(12)).ToString(endFormat);
            bool update = await popupHandler.QuestionPopup(string.Format(Strings.Warning_WorkOrderEndAtNightFormat, from, to));
            if (update)
            {
                End = End.Add(TimeSpan.FromHours(12));
            }
        }
        if (updateStart)
        {
            Start = Start.Add(TimeSpan.FromHours(12));
        }

        // The displayed Breaks list replaces the order's list, so its contents and order are what
        // get saved.
        WorkOrder.Breaks.Clear();
        WorkOrder.Breaks.AddRange(Breaks);
        WorkOrder.Started = Start;
        WorkOrder.Stopped = End;
    }
}
