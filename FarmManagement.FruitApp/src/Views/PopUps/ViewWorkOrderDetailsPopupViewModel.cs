/*
 * Backs a popup that shows one work order and its per-person work rows, and gathers the user's
 * changes into a WorkOrderEditResult payload instead of applying them directly. SetInfo must run
 * first, because it stores that payload and every other member reads it. Each action (editing a
 * person's registrations, changing order options, adding team kilograms, deleting a row) appends
 * ItemEditWrapper entries to the payload's lists and then calls Reload. Reload rebuilds the bound
 * properties and the Workers list by merging the stored person work orders with those pending
 * entries.
 */
using FarmManagement.AppViewModels;
using FarmManagement.Business.Data;
using FarmManagement.Core;
using FarmManagement.Core.DotNetExtensions;
using FarmManagement.Core.Language;
using FarmManagement.FruitApp.ViewModels.EditWork;
using FarmManagement.FruitApp.ViewModels.Helper;
using FarmManagement.Models;
using FarmManagement.Models.Core;
using FarmManagement.Views.PopUps;
using FarmManagement.Views.PopUps.Work;

namespace FarmManagement.Views.PopUps;

public class ViewWorkOrderDetailsPopupViewModel : BasicViewModel
{
    private string assignedLeader;
    private string sector;
    private string kgPerHourPerPerson;
    private TimeSpan startTime;
    private TimeSpan endTime;
    private readonly WorkOrderPersonHandler workOrderPersonHandler;
    private readonly PersonDataHandler personDataHandler;
    private readonly IPopupHandler popupHandler;
    private readonly HarvestOrderHandler harvestOrderHandler;
    /// <summary>
    /// Null until SetInfo runs, and Reload and the actions use it without a null check. Its lists
    /// are appended to in place, so whoever holds the same payload sees the accumulated edits.
    /// </summary>
    private WorkOrderEditResult editPayload;
    private string quality;
    private string remark;
    private double? waste;
    private bool hasFeedback;

    public Observable<bool> IsAdmin { get; set; } = new();
    public RangeObservableCollection<WorkOrderDetailsPersonViewModel> Workers { get; set; } = new();

    public ViewWorkOrderDetailsPopupViewModel(ApplicationViewState applicationViewState, WorkProcessor workProcessor
                                             , WorkOrderPersonHandler workOrderPersonHandler
                                             , PersonDataHandler personDataHandler
                                             , IPopupHandler popupHandler, HarvestOrderHandler harvestOrderHandler)
    {
        this.workOrderPersonHandler = workOrderPersonHandler;
        this.personDataHandler = personDataHandler;
        this.popupHandler = popupHandler;
        this.harvestOrderHandler = harvestOrderHandler;
        // Read once here; Delete checks this value and does nothing for non-admins.
        IsAdmin.Value = applicationViewState.CurrentUser.IsAdmin;
    }

    public string AssignedLeader
    {
        get => assignedLeader;
        set
        {
            assignedLeader = value;
            OnPropertyChanged(nameof(AssignedLeader));
        }
    }

    public string Sector
    {
        get => sector;
        set
        {
            sector = value;
            OnPropertyChanged(nameof(Sector));
        }
    }

    public string KgPerHourPerPerson
    {
        get => kgPerHourPerPerson;
        set
        {
            kgPerHourPerPerson = value;
            OnPropertyChanged(nameof(KgPerHourPerPerson));
        }
    }

    public TimeSpan StartTime
    {
        get => startTime;
        set
        {
            startTime = value;
            OnPropertyChanged(nameof(StartTime));
        }
    }

    public TimeSpan EndTime
    {
        get => endTime;
        set
        {
            endTime = value;
            OnPropertyChanged(nameof(EndTime));
        }
    }

    public string Quality
    {
        get => quality;
        set
        {
            quality = value;
            OnPropertyChanged(nameof(Quality));
        }
    }

    public string Remark
    {
        get => remark;
        set
        {
            remark = value;
            OnPropertyChanged(nameof(Remark));
        }
    }

    public double? Waste
    {
        get => waste;
        set
        {
            waste = value;
            OnPropertyChanged(nameof(Waste));
        }
    }

    public bool HasFeedback
    {
        get => hasFeedback;
        set
        {
            hasFeedback = value;
            OnPropertyChanged(nameof(HasFeedback));
        }
    }

    /// <summary>
    /// This method is used to set the edited info.
    /// </summary>
    internal async Task SetInfo(WorkOrderEditResult editPayload)
    {
        this.editPayload = editPayload;
        await Reload();
    }

    
    private async Task Reload()
    {
        AssignedLeader=editPayload.Leader;
        Sector = editPayload.Sector;
        // Rounds to two decimals before formatting, so a KgPerHour of 12.3456 shows as "12.35";
        // missing statistics show "0".
        KgPerHourPerPerson = editPayload.EditItem.Item.Statistics!=null ? Math.Round(editPayload.EditItem.Item.Statistics.KgPerHour, 2).ToString() : "0";
        StartTime = editPayload.EditItem.Item.Started;
        EndTime = editPayload.EditItem.Item.Stopped;
        Remark = editPayload.EditItem.Item.SectorFeedback?.Remarks;
        Waste = editPayload.EditItem.Item.SectorFeedback?.AmountOfWaste;
        // The null-conditional covers the whole chain, so Quality is null rather than a text when
        // there is no feedback.
        Quality = editPayload.EditItem.Item.SectorFeedback?.Quality.ToString();
        // Feedback counts as given only when it exists and its quality is something other than
        // None.
        HasFeedback = editPayload.EditItem.Item.SectorFeedback!=null && editPayload.EditItem.Item.SectorFeedback.Quality!=ScaleScore.None;
        // Cleared before the fetch is awaited, so the list stays empty until the rebuilt rows are
        // added at the end.
        Workers.Clear();
        var response = await workOrderPersonHandler.GetByWorkOrder(editPayload.EditItem.Item.Id);
        var returnlist = new List<WorkOrderDetailsPersonViewModel>();
        foreach (var resp in response.Response)
        {
            var worker = resp;
            // FirstOrDefault takes the earliest wrapper queued for this Id, and it only replaces
            // the stored row when that wrapper is marked as edited.
            var changedworker = editPayload.EditpersonWorks.FirstOrDefault(w => w.Item.Id == resp.Id);
            if (changedworker is { IsEdited: true })
            {
                if(changedworker.Item.IsDeleted)
                    continue;

                worker = changedworker.Item;
            }
            // Rows that are ended but have a zero start time are hidden; this test runs on the
            // replacement item when one was substituted.
            if(worker.Start==TimeSpan.Zero && worker.Ended)
                continue;

            var kg = worker.Kg;
            // One lookup per row, awaited in turn; a row whose person lookup has no response is
            // labelled "Team".
            var person = await personDataHandler.Get(worker.PersonId);
            
            var workerViewModel = new WorkOrderDetailsPersonViewModel
            {
                Amount = kg,
                AmountUnit = RegistrationTypeLabelHelper.RegistrationTypeLabel(editPayload.EditItem.Item.RegistrationType),
                Name = person.Response==null ? "Team" : person.Response.Name,
                StartTime = worker.Start.ToString("hh\\:mm"),
                EndTime = worker.Ended ? worker.End.ToString("hh\\:mm") : "",
                Id=worker.Id,
                PersonWorkOrder=worker
            };
            // The match is on the stored row's Id, so rows reached only through the second loop
            // never get HasChanged.
            if(editPayload.Editregistrations.Any(r => r.Item.PersonWorkOrderId == resp.Id))
                workerViewModel.HasChanged=true;
            
            returnlist.Add(workerViewModel);
        }
        // Adds pending rows the store does not return yet, such as a newly created team row. Their
        // amount is 0 and the unit carries a "(changed)" suffix. Deleted rows, and stored rows the
        // loop above skipped, stay out.
        foreach (var worker in editPayload.EditpersonWorks)
        {
            if(returnlist.Any(w=>w.Id == worker.Item.Id) || worker.Item.IsDeleted || response.Response.Any(w=>w.Id == worker.Item.Id))
                continue;
            
            var person = await personDataHandler.Get(worker.Item.PersonId);
            returnlist.Add(new WorkOrderDetailsPersonViewModel
            {
                Amount = 0,
                AmountUnit = $"{RegistrationTypeLabelHelper.RegistrationTypeLabel(editPayload.EditItem.Item.RegistrationType)} (changed)",
                Name = person.Response==null ? "Team" : person.Response.Name,
                StartTime = worker.Item.Start.ToString("hh\\:mm"),
                EndTime = worker.Item.Ended ? worker.Item.End.ToString("hh\\:mm") : "",
                Id=worker.Item.Id,
                PersonWorkOrder=worker.Item
            });
        }

        // Sorting by Name places "Team" rows alphabetically among the people.
        Workers.AddRange(returnlist.OrderBy(w => w.Name));
    }

    /// <summary>
    /// Declared async void, so callers cannot await it and return as soon as the popup is shown.
    /// </summary>
    internal async void EditRegistrations(WorkOrderDetailsPersonViewModel ctx)
    {
        var popup = popupHandler.CreatePopup<ViewWorkOrderPersonRegistrationsPopup>();
        await popup.SetInfo(ctx.PersonWorkOrder,ctx.Name,Sector);
        var result = await popup.ShowAsync<WorkOrderPersonEditResult>();

        // The person row is queued as edited even when only its registrations changed, and only
        // the edited registrations are copied into the payload.
        if (result.EditItem.IsEdited || result.Editregistrations.Any(r=>r.IsEdited))
        {
            editPayload.EditpersonWorks.Add(new ItemEditWrapper<PersonWorkOrder>()
            {
                IsEdited = true,
                Item = result.EditItem.Item
            });
            editPayload.Editregistrations.AddRange(result.Editregistrations.Where(r => r.IsEdited));
        }
        // Runs even when the popup returned no changes.
        await Reload();
    }

    internal async Task ShowWorkOrderOptions()
    {
        // Options are only offered when the payload carries a work order item.
        if (editPayload.EditItem.Item != null)
        {
            var configurationPopup = popupHandler.CreatePopup<WorkOrderConfigurationPopup>();
            configurationPopup.SetInfo(editPayload.EditItem.Item,editPayload.Sector);
            var result = await configurationPopup.ShowAsync<bool?>();

            if (result is true)
            {
                // IsEdited is only set and the view reloaded when the dialog returned true and the
                // time check did not end in a declined confirmation.
                if (await CheckAndFixWorkorderTimes())
                {
                    editPayload.EditItem.IsEdited=true;
                    await Reload();
                }
            }
        }
    }
    
    /// <summary>
    /// Compares the displayed workers' times with the order's start and stop. It returns false only
    /// when mismatches exist and the user declines the warning, and true otherwise, including when
    /// nothing mismatched. On acceptance it changes the PersonWorkOrder objects held by the rows in
    /// place and queues them as edited.
    /// </summary>
    private async Task<bool> CheckAndFixWorkorderTimes()
    {
        // Only rows currently in Workers are checked, so hidden or deleted person work orders are
        // left as they are.
        var personworks = Workers.Select(w => w.PersonWorkOrder).ToList();
        var startsBeforeWork = personworks
            .Where(w => w.Start < editPayload.EditItem.Item.Started).ToList();
        // Holds workers whose End is later than the order's stop time; this is only tested when
        // the order has a stop time greater than zero.
        var startsAfterWork = personworks
            .Where(w => editPayload.EditItem.Item.Stopped>TimeSpan.Zero && w.End > editPayload.EditItem.Item.Stopped).ToList();
        // Open workers, and workers ending after the order, only count once the order itself has
        // a stop time greater than zero.
        var notFinished = personworks
            .Where(w => editPayload.EditItem.Item.Stopped>TimeSpan.Zero && !w.Ended).ToList();
        if (startsAfterWork.Any() || startsBeforeWork.Any() || notFinished.Any())
        {
            if(!await popupHandler.Confirm(Strings.Warning_PersonWorkTimesNotMatchingWorkOrder,
                   Strings.Warning_PersonWorkTimesNotMatchingWorkOrder_Details))
                return false;

            // This loop runs first, so the startsBeforeWork loop below computes its span from End
            // values it may already have set.
            foreach (var worker in notFinished)
            {
                worker.End = editPayload.EditItem.Item.Stopped;
            }
            foreach (var worker in startsBeforeWork)
            {
                // When a worker ended before the order started, their work span is moved to start
                // at the order start, capped at the order stop once it has one. For example, order
                // 08:00-12:00 and worker 06:00-07:00 gives 08:00-09:00. An open worker stays open.
                var diff = worker.End - worker.Start;
                if(worker.Ended && worker.End < editPayload.EditItem.Item.Started)
                {
                    worker.End = editPayload.EditItem.Item.Started + diff;
                    if(editPayload.EditItem.Item.Stopped>TimeSpan.Zero && worker.End > editPayload.EditItem.Item.Stopped)
                        worker.End = editPayload.EditItem.Item.Stopped;
                }
                worker.Start = editPayload.EditItem.Item.Started;
            }
            // Clamps each worker's End to the order's stop time.
            foreach (var worker in startsAfterWork)
            {
                worker.End=editPayload.EditItem.Item.Stopped;
            }
            // A worker found in more than one list gets one wrapper per list, each wrapping the
            // same object.
            editPayload.EditpersonWorks.AddRange(notFinished.Select(w=>new ItemEditWrapper<PersonWorkOrder>(){Item = w,IsEdited = true}));
            editPayload.EditpersonWorks.AddRange(startsBeforeWork.Select(w=>new ItemEditWrapper<PersonWorkOrder>(){Item = w,IsEdited = true}));
            editPayload.EditpersonWorks.AddRange(startsAfterWork.Select(w=>new ItemEditWrapper<PersonWorkOrder>(){Item = w,IsEdited = true}));
        }

        return true;
    }

    /// <summary>
    /// Lets the user enter a kilogram registration for the whole team. The registration is tied to
    /// the team person work order, and both are queued in the payload.
    /// </summary>
    internal async Task AddTeamKg()
    {
        var popup = popupHandler.CreatePopup<WorkRegistrationPopUp>();
        popup.Model.Title = "add Team Kg";
        popup.Model.RegistrationTypeAllowsComma = true;
        var boxId = editPayload.EditItem.Item.BoxId;
        // When the order has no box id of its own, the box id of its harvest order is used.
        if (string.IsNullOrEmpty(boxId))
        {
            boxId = (await harvestOrderHandler.Get(editPayload.EditItem.Item.HarvestOrderId)).Response.BoxId;
        }
        // A cancelled popup returns null, which skips straight to the Reload at the end.
        var reg = await popup.ShowAsync<Registration>();
        if (reg != null)
        {
            reg.BoxId= boxId;
            reg.WorkOrderId = editPayload.EditItem.Item.Id;
            reg.SectorId = editPayload.EditItem.Item.SectorId;
            reg.RegistrationType = editPayload.EditItem.Item.RegistrationType;
            // Only rows currently shown are searched for a team row.
            var teamWorker = Workers.FirstOrDefault(w=>w.PersonWorkOrder.IsTeam);
            var teamPersonWorkOrder = teamWorker?.PersonWorkOrder;
            if (teamPersonWorkOrder==null)
            {
                // With no team row shown, one is requested through the handler and fetched back.
                // It then gets the order's start and stop times and is queued as edited.
                await workOrderPersonHandler.AddTeamPerson(reg.WorkOrderId);
                teamPersonWorkOrder = (await workOrderPersonHandler.GetByWorkOrder(reg.WorkOrderId)).Response.FirstOrDefault(w=>w.IsTeam);
                teamPersonWorkOrder.Start=editPayload.EditItem.Item.Started;
                teamPersonWorkOrder.End=editPayload.EditItem.Item.Stopped;
                editPayload.EditpersonWorks.Add(new ItemEditWrapper<PersonWorkOrder>()
                {
                    Item = teamPersonWorkOrder,IsEdited = true
                });
            }

            if (teamPersonWorkOrder != null)
            {
                reg.PersonWorkOrderId = teamPersonWorkOrder.Id;
                reg.PersonId = teamPersonWorkOrder.PersonId;
                reg.Date=editPayload.EditItem.Item.Date;
                // An unfinished team row is closed at the order's stop time unless the order is
                // still open, so the registration time set next follows the team row's end.
                if (!teamPersonWorkOrder.Ended && !editPayload.EditItem.Item.Open)
                {
                    teamPersonWorkOrder.End=editPayload.EditItem.Item.Stopped;
                    editPayload.EditpersonWorks.Add(new ItemEditWrapper<PersonWorkOrder>()
                    {
                        Item = teamPersonWorkOrder,IsEdited = true
                    });
                }
                reg.Time=teamPersonWorkOrder.End;
                editPayload.Editregistrations.Add(new ItemEditWrapper<Registration>()
                {
                    Item = reg,
                    IsEdited = true
                });
            }
        }
        await Reload();
    }

    /// <summary>
    /// Non-admins return silently. For admins, after confirmation the row's object is flagged
    /// IsDeleted and queued. Reload then drops it, because both merge loops skip deleted items.
    /// </summary>
    internal async Task Delete(WorkOrderDetailsPersonViewModel ctx)
    {
        if (IsAdmin.Value == false)
            return;
        
        var isSure = await popupHandler.Confirm(Strings.Word_Delete, string.Format(Strings.Confirm_Delete_Format, ctx.Name));
        if (!isSure)
            return;
        
        ctx.PersonWorkOrder.IsDeleted=true;
        editPayload.EditpersonWorks.Add(new ItemEditWrapper<PersonWorkOrder>()
        {
            IsEdited = true,
            Item = ctx.PersonWorkOrder
        });
        await Reload();
    }
}
