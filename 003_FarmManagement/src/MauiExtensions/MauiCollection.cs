/*
 * Gives each item an Index equal to its position whenever items are added, replaced or moved. The
 * position is written onto the item before the base class raises the change event.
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
                // New items are consecutive from NewStartingIndex, so three items added at 5 get
                // Index 5, 6 and 7.
                for (int i = 0; i < e.NewItems.Count; i++)
                {
                    if (e.NewItems[i] is IIndexable item)
                    {
                        item.Index = e.NewStartingIndex + i;
                    }
                }
                break;
        }
        // Indexes are set before this call, so handlers of the event already see the new values.
        base.OnCollectionChanged(e);
    }
}
