/*
 * Backs a popup that shows one person's registrations within a work order and collects unsaved
 * changes to them. SetInfo must be called first: it puts the person work order into the shared
 * edit result, copies its times and calls Reload. Reload loads the work order and its harvest
 * order, then merges the stored registrations with pending edits. Adding, editing and moving
 * registrations record entries in that edit result and refresh the list; the only handler save
 * call is for a person work order created during a move. GetChanges applies the edited times and
 * returns the edit result, or null if the user cancels the time warning.
 */
namespace FarmManagement.Views.PopUps.Work;

using FarmManagement.AppViewModels;
using FarmManagement.Business.Data;
using FarmManagement.Business.Model;
using FarmManagement.Core;
using FarmManagement.Core.DotNetExtensions;
using FarmManagement.Core.Language;
using FarmManagement.FruitApp.ViewModels;
using FarmManagement.FruitApp.ViewModels.EditWork;
using FarmManagement.FruitApp.ViewModels.Helper;
using FarmManagement.Models;
using FarmManagement.Models.Core;

public class ViewWorkOrderPersonRegistrationsPopupViewModel(
    ApplicationViewState viewState,
    WorkOrderRegistrationHandler workOrderRegistrationHandler,
    WorkProcessor workOrderProcessor,
    WorkOrderPersonHandler workOrderPersonHandler,
    WorkOrderHandler workOrderHandler,
    HarvestSectorHandler harvestSectorHandler,
    IPopupHandler popupHandler,
    HarvestOrderHandler harvestOrderHandler) : BasicViewModel
{
    private string person;

    private string sector;

    /// <summary>
    /// Id of the person work order being viewed; Reload fetches registrations by it and uses it to
    /// decide which pending edits still belong in this list.
    /// </summary>
    private string id;

    /// <summary>
    /// Work order of the viewed person work order, used to leave that order out of the move
    /// targets.
    /// </summary>
    private string workOrderId;

    private string amountLabel;

    /// <summary>
    /// Accumulates all pending changes: the person work order being viewed, edited registrations
    /// and person work orders touched by moves; GetChanges returns this same instance.
    /// </summary>
    private WorkOrderPersonEditResult editResult = new();

    private bool hasSelection;

    private TimeSpan start;
    private TimeSpan end;
    private bool hasEnded;
    /// <summary>
    /// Both are set by Reload and read by AddRegistration and GetPossibleWorkOrders, so those
    /// depend on a completed Reload.
    /// </summary>
    private WorkOrder workOrder;
    private HarvestOrder harvestOrder;

    public RangeObservableCollection<SelectableItemViewModel<Registration>> Registrations { get; set; } = new();



    public Observable<bool> CanChangeEnd { get; set; } = new();


    public string Person
    {
        get => this.person;
        set
        {
            this.person = value;
            this.OnPropertyChanged();
        }
    }

    public string Sector
    {
        get => this.sector;
        set
        {
            this.sector = value;
            this.OnPropertyChanged();
        }
    }

    public string AmountLabel
    {
        get => amountLabel;
        set
        {
            amountLabel = value;
            OnPropertyChanged();
        }
    }

    public bool HasSelection
    {
        get => hasSelection;
        set
        {
            hasSelection = value;
            OnPropertyChanged();
        }
    }



    internal async Task SetInfo(PersonWorkOrder personWorkOrder, string person, string sector)
    {
        this.editResult.EditItem.Item = personWorkOrder;
        this.Person = person;
        this.Sector = sector;
        this.id = personWorkOrder.Id;
        this.workOrderId = personWorkOrder.WorkOrderId;
        this.Start = personWorkOrder.Start;
        this.End = personWorkOrder.End;
        // Only admins may change the end of an order that is still running: a non-admin whose
        // order has End 00:00 gets false, while End 16:30 gives true for anyone.
        CanChangeEnd.Value = viewState.CurrentUser.IsAdmin || End != TimeSpan.Zero;
        await Reload();
    }

    public TimeSpan Start
    {
        get => start;
        set
        {
            start = value;
            OnPropertyChanged();
        }
    }

    public TimeSpan End
    {
        get => end;
        set
        {
            end = value;
            OnPropertyChanged();
        }
    }

    internal async Task Reload()
    {
        this.Registrations.Clear();
        var workorderResponse = await workOrderHandler.Get(editResult.EditItem.Item.WorkOrderId);
        workOrder = workorderResponse.Response;
        // The amount label follows the registration type, which is the work order's by default and
        // is replaced by its harvest order's when that order is found.
        var registrationType = workOrder.RegistrationType;

        var harvestOrderResponse = await harvestOrderHandler.Get(workOrder.HarvestOrderId);
        harvestOrder = harvestOrderResponse.Response;
        if (harvestOrder != null) registrationType = harvestOrder.RegistrationType;
        AmountLabel = RegistrationTypeLabelHelper.RegistrationTypeLabel(registrationType);


        var workorderRegistrationsResponse = await workOrderRegistrationHandler.GetByPersonWorkOrder(id);
        // Pending additions are shown even when the person order has no stored records yet.
        if (workorderRegistrationsResponse.Response != null)
        {
            var newItems = new List<Registration>();
            foreach (var reg in workorderRegistrationsResponse.Response)
            {
                // Pending edits take precedence over the stored copy of a record. An edited record
                // marked as deleted, or moved to another person order, is dropped from the list
                // instead of being shown.
                var item = this.editResult.Editregistrations.FirstOrDefault(r => r.Item.Id == reg.Id);
                if (item != null && item.IsEdited)
                {
                    if (!item.Item.IsDeleted && item.Item.PersonWorkOrderId == id)
                        newItems.Add(item.Item);
                }
                else
                {
                    newItems.Add(reg);
                }
            }

            // Edited records that are not among the fetched ones, such as newly added records, are
            // appended so unsaved additions stay visible; these have no id yet, so they are told
            // apart by reference.
            var wrapperItems = this.editResult.Editregistrations
                .Select(r => r.Item)
                .Where(r => !r.IsDeleted && r.PersonWorkOrderId == id && !newItems.Any(n => n == r || r.Id != null && n.Id == r.Id));
            newItems.AddRange(wrapperItems);
            // Stored and pending records alike are wrapped for selection and shown sorted by time
            // of day.
            this.Registrations.AddRange(newItems
                .Select(r => new SelectableItemViewModel<Registration> { Item = r })
                .OrderBy(r => r.Item.Time));
        }
    }


    internal async Task<bool> ApplyTimes()
    {
        // An End of zero means no end yet and skips the check; for example, Start 14:00 with End
        // 09:00 asks for confirmation, but Start 14:00 with End 00:00 does not.
        if (this.End != TimeSpan.Zero && this.End < this.Start)
        {
            var save = await popupHandler.Confirm(Strings.Word_Warning, Strings.Warning_Start_End_TimeWarning);
            if (!save) return false; // User canceled
        }

        // The person work order is only marked edited when a time differs, so closing the popup
        // without changing times leaves its IsEdited flag as it was.
        if (this.editResult.EditItem.Item.Start != this.start || this.editResult.EditItem.Item.End != this.End)
        {
            this.editResult.EditItem.IsEdited = true;
            this.editResult.EditItem.Item.Start = this.Start;
            this.editResult.EditItem.Item.End = this.End;
        }
        return true;
    }

    internal async Task Save(Registration registrationEdit)
    {
        // Appends an entry marked edited and rebuilds the list so the change shows at once.
        editResult.Editregistrations.Add(new() { IsEdited = true, Item = registrationEdit });
        await Reload();
    }

    internal async Task<IEnumerable<KeyValuePair<string, string>>> GetPossibleWorkOrders()
    {
        // Candidates are based on the first shown record: its date picks the day's work orders and
        // its harvest order sets the registration type to match; with no records the result is
        // empty.
        var r = this.Registrations.FirstOrDefault();
        if (r != null)
        {
            var values = new List<KeyValuePair<string, string>>();
            var orders = await workOrderHandler.GetMyWork(r.Item.Date);
            var currentHarvestOrder = await harvestOrderHandler.Get(r.Item.HarvestOrderId);
            foreach (var order in orders.Response)
            {
                // The current work order is not offered as a target.
                if (order.Id == this.workOrderId) continue;

                var harvestOrder = await harvestOrderHandler.Get(order.HarvestOrderId);
                // Only orders with the same registration type as the first shown record are offered;
                // as in Reload, a harvest order's type takes precedence over the work order's.
                if ((harvestOrder.Response?.RegistrationType ?? order.RegistrationType) != (currentHarvestOrder.Response?.RegistrationType ?? workOrder.RegistrationType))
                    continue;

                // Orders whose sector cannot be found are left out; the rest are offered as the
                // order id paired with a label of sector name and start time.
                var sector = await harvestSectorHandler.Get(order.SectorId);
                if (sector.Response != null)
                    values.Add(new(order.Id, sector.Response.Name + " " + order.Started.ToTimeString(true)));
            }
            return values;
        }
        return [];
    }

    internal async Task MoveSelectionToOrder(string targetWorkorderId)
    {
        var workorder = await workOrderHandler.Get(targetWorkorderId);
        if (workorder.Response != null)
        {
            // Target person orders are loaded once and extended as new ones are created, so
            // several moved records of the same person and start share one target.
            var targetPersonWorkOrders = (await workOrderPersonHandler.GetByWorkOrder(targetWorkorderId)).Response.ToList();
            var harvestOrder = await harvestOrderHandler.Get(workorder.Response.HarvestOrderId);
            {
                var selection = this.Registrations.Where(r => r.Selected).ToList();
                // Source person orders are looked up under the first selected record's work order;
                // each selected record is then matched to its own source by PersonWorkOrderId.
                var sourcePersonWorkOrders = await workOrderPersonHandler.GetByWorkOrder(selection.First().Item.WorkOrderId);
                foreach (var r in selection)
                {
                    var sourcePersonWork = sourcePersonWorkOrders.Response.FirstOrDefault(w => w.Id == r.Item.PersonWorkOrderId);
                    // A target person order matches on the same person and the same start time as
                    // the source.
                    var targetPersonWork = targetPersonWorkOrders.FirstOrDefault(p => p.PersonId == r.Item.PersonId && p.Start == sourcePersonWork.Start);
                    if (targetPersonWork == null)
                    {
                        // A new target copies the source's person, date and times, but an open
                        // source end of 00:00 is closed at the current time; for example, a move
                        // at 15:20 gives End 15:20.
                        targetPersonWork = new PersonWorkOrder()
                        {
                            PersonId = sourcePersonWork.PersonId,
                            Start = sourcePersonWork.Start,
                            End = sourcePersonWork.End == TimeSpan.Zero ? DateTime.Now.TimeOfDay : sourcePersonWork.End,
                            Date = sourcePersonWork.Date,
                            WorkOrderId = targetWorkorderId
                        };
                        targetPersonWorkOrders.Add(targetPersonWork);
                        await workOrderPersonHandler.Save(targetPersonWork, false);
                    }

                    // The record takes over the target's person order, work order, sector and
                    // harvest order; its box comes from the work order, or from the target's
                    // harvest order when the work order has none.
                    r.Item.PersonWorkOrderId = targetPersonWork.Id;
                    r.Item.WorkOrderId = targetWorkorderId;

                    r.Item.SectorId = workorder.Response.SectorId;
                    r.Item.HarvestOrderId = workorder.Response.HarvestOrderId;
                    r.Item.BoxId = string.IsNullOrEmpty(workorder.Response.BoxId) ? harvestOrder.Response?.BoxId : workorder.Response.BoxId;


                    // Moved records leave this list at once and are kept only as pending edits,
                    // with both the target and source person orders recorded as related changes.
                    this.Registrations.Remove(r);
                    this.editResult.Editregistrations.Add(new() { IsEdited = true, Item = r.Item });
                    this.editResult.RelatedPersonWorkOrders.Add(new() { IsEdited = true, Item = targetPersonWork });
                    this.editResult.RelatedPersonWorkOrders.Add(new() { IsEdited = true, Item = sourcePersonWork });
                }
            }
        }

    }

    internal void SelectionChanged()
    {
        // Recomputed from the whole list on each selection change.
        this.HasSelection = this.Registrations.Any(r => r.Selected);
    }

    internal async Task<WorkOrderPersonEditResult> GetChanges()
    {
        // A cancelled time warning yields null instead of the edit result, so no changes are
        // handed out.
        if (!await ApplyTimes())
        {
            return null;
        }
        return editResult;
    }

    internal async Task EditRegistration(Registration item)
    {
        var popup = popupHandler.CreatePopup<WorkEditRegistrationPopUp>();
        popup.Model.SetRegistration(item);
        // A null result leaves the pending changes untouched; otherwise the returned record is
        // stored as an edit.
        var registrationEdit = await popup.ShowAsync<Registration>();
        if (registrationEdit != null)
            await this.Save(registrationEdit);
    }

    internal async Task AddRegistration()
    {
        // The box falls back to the harvest order's when the work order has none, and the type
        // follows the harvest order when there is one, as in Reload.
        var box = workOrder.BoxId;
        if (string.IsNullOrEmpty(box) && harvestOrder != null) box = harvestOrder.BoxId;


        var registrationType = workOrder.RegistrationType;
        if (harvestOrder != null) registrationType = harvestOrder.RegistrationType;

        // The new record is stamped at the person order's end time if set, else at the current
        // time; for example, End 12:45 gives 12:45, and End 00:00 at 10:05 gives 10:05. It only
        // becomes pending once the editing popup returns it.
        Registration reg = new Registration()
        {
            BoxId = box,
            Date = workOrder.Date,
            Time = editResult.EditItem.Item.End > TimeSpan.Zero ? editResult.EditItem.Item.End : DateTime.Now.TimeOfDay,
            HarvestOrderId = harvestOrder?.Id,
            PersonId = editResult.EditItem.Item.PersonId,
            PersonWorkOrderId = editResult.EditItem.Item.Id,
            RegistrationType = registrationType,
            SectorId = workOrder.SectorId,
            WorkOrderId = workOrder.Id
        };

        var popup = popupHandler.CreatePopup<WorkEditRegistrationPopUp>();
        popup.Model.SetRegistration(reg);
        var registrationEdit = await popup.ShowAsync<Registration>();
        if (registrationEdit != null)
            await this.Save(registrationEdit);
    }
}
