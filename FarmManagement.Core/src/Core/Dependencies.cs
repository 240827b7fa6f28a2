/*
 * Registers AccessControl as a scoped service, so each dependency injection scope gets its own
 * instance.
 */
using Microsoft.Extensions.DependencyInjection;

namespace FarmManagement.Core
{
	public static class Dependencies
	{
		public static void RegisterServices(IServiceCollection services)
		{
			services.AddScoped<AccessControl>();
		}
	}
}
