/*
 * Passes changed ids to the page the shell is showing, but only when that page is a MyWorkPage;
 * otherwise the ids go nowhere.
 */
using FarmManagement.Core;

namespace FarmManagement.FruitApp;

public class PageChangeNotificationHandler: IPageChangeNotificationHandler
{
    public PageChangeNotificationHandler()
    {
    }

    public void WorkChanges(IEnumerable<string> ids)
    {
        if (Shell.Current != null)
        {
            var page = Shell.Current.CurrentPage as FarmManagement.Views.Pages.Work.MyWorkPage;
            page?.CheckForChanges(ids);
        }
    }
}
