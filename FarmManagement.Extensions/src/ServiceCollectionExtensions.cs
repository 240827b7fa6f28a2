/*
 * Extension methods on IServiceCollection that register one or two classes as transient, so each
 * resolution yields a new instance, and return the same collection so calls can be chained.
 */
using Microsoft.Extensions.DependencyInjection;

namespace FarmManagement.Extensions
{
    public static class ServiceCollectionExtensions
    {
        /// <summary>
        /// Adds two separate registrations; nothing here ties P to M.
        /// </summary>
        public static IServiceCollection RegisterPopup<P, M>(this IServiceCollection @this) where P : class where M : class
        {
            @this.AddTransient<P>();
            @this.AddTransient<M>();
            return @this;
        }

        public static IServiceCollection RegisterPopup<P>(this IServiceCollection @this) where P : class
        {
            @this.AddTransient<P>();
            return @this;
        }

        /// <summary>
        /// Same registration as RegisterPopup&lt;P&gt;.
        /// </summary>
        public static IServiceCollection RegisterControl<P>(this IServiceCollection @this) where P : class
        {
            @this.AddTransient<P>();
            return @this;
        }

        /// <summary>
        /// Same registrations as RegisterPopup&lt;P, M&gt;.
        /// </summary>
        public static IServiceCollection RegisterControl<P, M>(this IServiceCollection @this) where P : class where M : class
        {
            @this.AddTransient<P>();
            @this.AddTransient<M>();
            return @this;
        }
    }
}
