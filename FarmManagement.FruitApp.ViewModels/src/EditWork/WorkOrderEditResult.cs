/*
 * Holds the outcome of editing a work order, a person's share of one, or a single registration.
 * ItemEditWrapper pairs each item with a flag saying whether it was edited. Each result class
 * reports changes by checking those flags across its own wrapper and wrapper lists. A newly built
 * result has an empty wrapper and empty lists, so it reports no changes until callers add items or
 * set flags.
 */
using FarmManagement.Models;
using System.Collections.Generic;
using System.Linq;

namespace FarmManagement.FruitApp.ViewModels.EditWork
{
    /// <summary>
    /// Wraps an item with an edited flag. A new wrapper has IsEdited false and Item at its type's
    /// default, which is null for reference types.
    /// </summary>
    public class ItemEditWrapper<T>
    {
        public T Item { set; get; }
        public bool IsEdited { set; get; }
    }

    public class WorkOrderEditResult
    {
        public ItemEditWrapper<WorkOrder> EditItem { set; get; } = new ItemEditWrapper<WorkOrder>();
        public List<ItemEditWrapper<PersonWorkOrder>> EditpersonWorks { set; get; } = new List<ItemEditWrapper<PersonWorkOrder>>();
        public List<ItemEditWrapper<Registration>> Editregistrations { set; get; } = new List<ItemEditWrapper<Registration>>();

        public double Kg { set; get; }
        public string Leader { set; get; }
        public string Sector { set; get; }
        public string KgPerHourPerPerson { set; get; }
        public bool Active { set; get; }
        public bool Finished { set; get; }
        public bool Break { set; get; }
        public bool HasStatistics { set; get; }
        /// <summary>
        /// Returns true when the main wrapper, any person-work wrapper or any registration wrapper
        /// is flagged as edited, and false when none is. Empty lists count as having no edits.
        /// </summary>
        internal bool HasChanges()
        {
            return !(!EditItem.IsEdited &&
                    !EditpersonWorks.Any(r => r.IsEdited) &&
                    !Editregistrations.Any(r => r.IsEdited));
        }
    }

    public class WorkOrderPersonEditResult
    {
        public ItemEditWrapper<PersonWorkOrder> EditItem { set; get; } = new ItemEditWrapper<PersonWorkOrder>();

        public List<ItemEditWrapper<Registration>> Editregistrations { set; get; } = new List<ItemEditWrapper<Registration>>();
        public List<ItemEditWrapper<PersonWorkOrder>> RelatedPersonWorkOrders { set; get; } = new List<ItemEditWrapper<PersonWorkOrder>>();
        /// <summary>
        /// Returns true when the main wrapper, any registration or any related person work order is
        /// flagged as edited.
        /// </summary>
        public bool HasChanges()
        {
            return !(!EditItem.IsEdited &&
                    !Editregistrations.Any(r => r.IsEdited) &&
                    !RelatedPersonWorkOrders.Any(r => r.IsEdited));
        }

        /// <summary>
        /// Counts only registrations that are both flagged as edited and marked deleted, so a
        /// deleted registration whose wrapper is not flagged is ignored. The Item of every edited
        /// wrapper must be non-null.
        /// </summary>
        internal bool HasDeletedRegistrations()
        {
            return Editregistrations.Any(r => r.IsEdited && r.Item.IsDeleted);
        }
    }

    public class WorkOrderRegistrationEditResult
    {
        public ItemEditWrapper<Registration> EditItem { set; get; } = new ItemEditWrapper<Registration>();
    }
}
