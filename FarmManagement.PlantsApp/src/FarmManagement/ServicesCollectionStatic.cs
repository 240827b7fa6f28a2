/*
 * Resolves services from a swappable scope: Reset disposes the current scope and opens a new one
 * from Root, so Root must be set and Reset called before Get.
 */
using Microsoft.Extensions.DependencyInjection;

namespace FarmManagement;

internal class ServicesCollectionStatic
{
    public static IServiceProvider Root { get; internal set; } = default!;

    private static IServiceScope Services { get; set; } = default!;

    public static T Get<T>()
    {
        return Services.ServiceProvider.GetService<T>();
    }

    internal static void Reset()
    {
        if (Services != null)
        {
            try
            {
                // Any disposal exception is ignored, so a fresh scope is still created.
                Services.Dispose();
            } catch (Exception) { }
        }

        Services = Root.CreateScope();
    }
}
