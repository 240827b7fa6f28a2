/*
 * An ObservableCollection that adds many items with one Reset notification.
 */
namespace System.Collections.ObjectModel;

public class RangeObservableCollection<T> : ObservableCollection<T>
{
    public void AddRange(IEnumerable<T> items)
    {
        // CheckReentrancy throws if a CollectionChanged handler tries to change the collection
        // while an event is being raised.
        CheckReentrancy();
        foreach (var item in items)
        {
            // Adding to the inner Items list raises no per-item events; one Count, indexer and
            // Reset notification follows, even when items is empty.
            Items.Add(item);
        }
        OnPropertyChanged(EventArgsCache.CountPropertyChanged);
        OnPropertyChanged(EventArgsCache.IndexerPropertyChanged);
        OnCollectionChanged(EventArgsCache.ResetCollectionChanged);
    }
}
