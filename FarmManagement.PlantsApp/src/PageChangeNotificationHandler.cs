/*
 * Handles page-change notifications; WorkChanges only reads the current Shell and discards it.
 */
using FarmManagement.Core;

namespace FarmManagement.Plants;

public class PageChangeNotificationHandler : IPageChangeNotificationHandler
{
    public void WorkChanges(IEnumerable<string?> ids)
    {
        _ = Shell.Current;
    }
}
