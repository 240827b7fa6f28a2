// Stand-in for Mopups' app builder hook: makes the popup navigation available to dependency injection.
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Hosting;
using Mopups.Interfaces;
using Mopups.Services;

namespace Mopups.Hosting;

public static class AppHostBuilderExtensions
{
    public static MauiAppBuilder ConfigureMopups(this MauiAppBuilder builder)
    {
        builder.Services.AddSingleton<IPopupNavigation>(_ => MopupService.Instance);
        return builder;
    }
}
