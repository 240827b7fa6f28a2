/*
 * Process-wide database name and upload-sync switch, held in static properties that callers set.
 */
namespace FarmManagement.Core;

public static class EnvironmentSettings
{
    public static string DbName { get; set; }
    public static bool DisableUploadSync { get; set; }
}
