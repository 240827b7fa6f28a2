/*
 * Gives each item an Index equal to its position whenever items are added, replaced, moved or removed.
 * The position is written onto the item before the base class raises the change event.
 */
using System.Collections.Specialized;

namespace FarmManagement.MauiExtensions;

public class MauiCollection<T> : RangeObservableCollection<T>
    where T : IIndexable
{
    protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
            case NotifyCollectionChangedAction.Replace:
            case NotifyCollectionChangedAction.Move:
            case NotifyCollectionChangedAction.Remove:
            case NotifyCollectionChangedAction.Reset:
                // An insert, removal or move in the middle shifts the items after it too, so every
                // item takes its position.
                for (int i = 0; i < Count; i++)
                {
                    if (this[i] is IIndexable item)
                    {
                        item.Index = i;
                    }
                }
                break;
        }
        // Indexes are set before this call, so handlers of the event already see the new values.
        base.OnCollectionChanged(e);
    }
}
