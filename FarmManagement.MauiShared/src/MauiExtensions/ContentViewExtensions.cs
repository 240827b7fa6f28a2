/*
 * Walks up the visual tree from a content view or a toolkit popup to the nearest enclosing
 * ContentPage, so nested controls can reach their page.
 */
using CommunityToolkit.Maui.Views;
namespace FarmManagement.MauiExtensions
{
    public static class ContentViewExtensions
    {
        public static ContentPage FindParentContentPage(this ContentView @this)
        {
            // A null receiver, or a view not yet attached under a page, returns null. The first
            // ContentPage met going upward wins, so with nested pages the innermost one is
            // returned.
            var current = @this?.Parent;
            while (current is not null)
            {
                if (current is ContentPage contentPage)
                {
                    return contentPage;
                }

                current = current.Parent;
            }

            return null;
        }
        public static ContentPage FindParentContentPage(this Popup @this)
        {
            var current = @this?.Parent;
            while (current is not null)
            {
                if (current is ContentPage contentPage)
                {
                    return contentPage;
                }

                current = current.Parent;
            }

            return null;
        }
    }
}
