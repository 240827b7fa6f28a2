/*
 * Keeps single reused argument objects for Count, indexer and Reset change notifications, so
 * raising these needs no new argument objects.
 */
namespace System.Collections.ObjectModel;

internal static class EventArgsCache
{
    internal static readonly System.ComponentModel.PropertyChangedEventArgs CountPropertyChanged = new("Count");

    /// <summary>
    /// Item[] is the property name that data binding watches for indexer changes.
    /// </summary>
    internal static readonly System.ComponentModel.PropertyChangedEventArgs IndexerPropertyChanged =
        new("Item[]");
    internal static readonly Collections.Specialized.NotifyCollectionChangedEventArgs ResetCollectionChanged =
        new(Collections.Specialized.NotifyCollectionChangedAction.Reset);
}
