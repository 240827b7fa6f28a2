/*
 * Finds a Type by name among the assemblies loaded in the current app domain, matching
 * case-insensitively. One overload searches only the first assembly whose full name starts with a
 * given prefix, comparing short type names. The other scans every assembly in reverse
 * GetAssemblies order, comparing full type names.
 */
namespace FarmManagement.Core.DotNetExtensions;

public static class TypeHelpers
{
    public static Type? GetTypeByName(string name, string assemblyName)
    {
        var assembly = AppDomain
            .CurrentDomain
            .GetAssemblies()
            .FirstOrDefault(a => a.FullName.StartsWith(assemblyName, StringComparison.OrdinalIgnoreCase));

        if (assembly is not null)
        {
            var types = assembly.GetTypes();

            if (types is not null)
            {
                return types
                    .FirstOrDefault(t => t.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
            }
        }
        return null;
    }

    public static Type? GetTypeByName(string fullName)
    {
        return AppDomain.CurrentDomain.GetAssemblies()
            .Reverse()
            .SelectMany(SafeGetTypes)
            .FirstOrDefault(t => t.FullName.Equals(fullName, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Returns an empty array when GetTypes throws, so one assembly that fails to load its types
    /// does not stop the search across the others.
    /// </summary>
    private static Type[] SafeGetTypes(this System.Reflection.Assembly @this)
    {
        try { return @this.GetTypes(); }
        catch (Exception) { } // intentionally consume the exception and ignore the type.

        return Array.Empty<Type>();
    }
}
