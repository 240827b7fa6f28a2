/*
 * Builds Shell DataTemplates that hand out the real page only when a condition holds and otherwise
 * NoAccessPage. When the condition is false, the ShellContent overload removes the tab from the
 * tab bar and its own content from the tab, while the ShellSection overload just hides the
 * section. Pages are resolved through AppCore when the template creates content, not when these
 * methods run.
 */
using FarmManagement.MauiShared.Pages;

namespace FarmManagement.MauiShared
{
    public static class PageDataTemplateBuilder
    {
        /// <summary>
        /// Creates a tab page binding with condition.
        /// </summary>
        /// <typeparam name="T">Page to get</typeparam>
        /// <param name="tab">Related to the page</param>
        /// <param name="condition">condition</param>
        /// <returns></returns>
        public static DataTemplate WithCondition<T>(this ShellContent tab, bool condition) where T : Page
        {
            // A null tab falls through to NoAccessPage even when condition is true.
            if (tab != null)
            {
                if (condition == false)
                {
                    // Assumes the content sits in a Tab whose parent is a TabBar; other parent
                    // types make these casts throw.
                    var parentTab = (Tab)tab.Parent!;
                    var tabBar = (TabBar)parentTab.Parent!;

                    if (tabBar != null)
                    {
                        // Matches by title, so the first section with the tab's title is removed.
                        var sectionToRemove = tabBar.Items.FirstOrDefault(t => t.Title == parentTab.Title);
                        if (sectionToRemove != null)
                        {
                            tabBar.Items.Remove(sectionToRemove);
                        }
                    }

                    // Removes the content whose title and route both equal the parent tab's.
                    var itemToRemove = parentTab.Items.FirstOrDefault(t => t.Title == parentTab.Title && t.Route == parentTab.Route);
                    if (itemToRemove != null)
                    {
                        parentTab.Items.Remove(itemToRemove);
                    }
                }
                else
                {
                    return new DataTemplate(new Func<T>(AppCore.Get<T>));
                }
            }
            return new DataTemplate(() => AppCore.Get<NoAccessPage>());
        }

        /// <summary>
        /// Creates a tab page binding with condition.
        /// </summary>
        /// <typeparam name="T">Page to get</typeparam>
        /// <param name="tab">Related to the page</param>
        /// <param name="condition">condition</param>
        /// <returns></returns>
        public static DataTemplate WithCondition<T>(this ShellSection tab, bool condition) where T : Page
        {
            if (tab != null)
            {
                // Only hides the section, leaving it in the tab bar.
                tab.IsVisible = condition;
            }
            if (condition)
            {
                return new DataTemplate(new Func<T>(AppCore.Get<T>));
            }
            else
            {
                return new DataTemplate(() => AppCore.Get<NoAccessPage>());
            }
        }
    }
}
