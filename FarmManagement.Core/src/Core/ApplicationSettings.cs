/*
 * Process-wide title text, held in a static property that callers set.
 */
namespace FarmManagement.Core;

public static class ApplicationSettings
{
    public static string AppTitle { get; set; }
}
