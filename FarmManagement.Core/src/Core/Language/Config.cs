/*
 * Chooses the culture for the Strings resources. It uses the thread's UI culture when the language
 * is Portuguese, the only language listed, and the invariant culture otherwise.
 */
using System.Globalization;

namespace FarmManagement.Core.Language;

public class Config
{
    /// <summary>
    /// Matched against the two-letter ISO code, so any regional Portuguese culture qualifies.
    /// </summary>
    private static string[] supportedCultures = ["pt"];

    public static void SetCulture()
    {
        if(!supportedCultures.Contains(System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName))
        {
            // cannot apply currency symbols for non portuguese
            Strings.Culture = CultureInfo.InvariantCulture;
        }
        else
        {
            Strings.Culture = System.Threading.Thread.CurrentThread.CurrentUICulture;
        }
    }
}
