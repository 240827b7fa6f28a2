/*
 * Helpers that register a page, with or without its view model, in the DI container. When a route
 * name is given, the page type is also registered as a Shell route.
 */
using Microsoft.Extensions.DependencyInjection;
using FarmManagement.MauiShared.Resources.Styles;
using FarmManagement.Core;
using FarmManagement.MauiShared.Popups;
using FarmManagement.Business.Interfaces;
using FarmManagement.MauiExtensions;
using FarmManagement.MauiShared.Extensions;
using FarmManagement.MauiShared.Pages;
using FarmManagement.Extensions;

namespace FarmManagement.MauiShared
{
    public static class MauiServiceCollectionExtensions
    {
        /// <summary>
        /// Page and view model are scoped, so every resolution within one AppCore scope shares the
        /// same instances. A null or empty route skips route registration.
        /// </summary>
        public static IServiceCollection RegisterPage<P, M>(this IServiceCollection @this, string routeName = null)
            where P: class
            where M : class
        {
            if (!string.IsNullOrEmpty(routeName))
            {
                Microsoft.Maui.Controls.Routing.RegisterRoute(routeName, typeof(P));
            }

            @this.AddScoped<P>();

            @this.AddScoped<M>();

            return @this;
        }

        /// <summary>
        /// The transient variant creates a new page and view model on every resolution, so state
        /// never carries over between navigations.
        /// </summary>
        public static IServiceCollection RegisterTransientPage<P, M>(this IServiceCollection @this, string routePath = null)
           where P : class
           where M : class
        {
            if (!string.IsNullOrEmpty(routePath))
            {
                Microsoft.Maui.Controls.Routing.RegisterRoute(routePath, typeof(P));
            }

            @this.AddTransient<P>();

            @this.AddTransient<M>();

            return @this;
        }

        /// <summary>
        /// Page-only form for pages that have no separate view model, also scoped.
        /// </summary>
        public static IServiceCollection RegisterPage<P>(this IServiceCollection @this, string routePath = null)
            where P : class
        {
            if (!string.IsNullOrEmpty(routePath))
            {
                Microsoft.Maui.Controls.Routing.RegisterRoute(routePath, typeof(P));
            }

            @this.AddScoped<P>();

            return @this;
        }
    }
}
