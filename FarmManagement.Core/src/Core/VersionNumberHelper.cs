/*
 * Reads version numbers from the assembly that callers must first assign to VersionAssembly. While
 * it is null, both methods throw a NullReferenceException.
 */
using System.Reflection;

namespace FarmManagement.Core;

public static class VersionNumberHelper
{
    public static int? OnlineMinimumVersion { get; set; }
    public static Assembly VersionAssembly { get; set; }
    private static Assembly GetVersionAssembly() => VersionAssembly;

    public static Version GetBuildId()
    {
        return GetVersionAssembly().GetName().Version;
    }

    public static string GetVersionText()
    {
        return GetVersionAssembly().GetName().Version.ToString(3);
    }
}
