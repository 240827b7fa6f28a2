/*
 * Serves as the Android launcher activity; on every start it reads the launching intent's data
 * string as "&"-separated "name=value" pairs to override environment settings. A "dbname" pair
 * sets the database name only when the value is a plain file name, and any "disableSync" pair
 * turns off upload sync whatever its value. Errors during parsing are swallowed, so startup
 * continues.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using System.IO;
using FarmManagement.Core;

namespace FarmManagement;

[Activity(Theme = "@style/Maui.SplashTheme", MainLauncher = true, Name = "com.meldalio.farmmanagement.MainActivity", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density)]
[IntentFilter(new[] { global::Android.Content.Intent.ActionSend }, Categories = new[] { global::Android.Content.Intent.CategoryDefault, global::Android.Content.Intent.CategoryLauncher }, DataMimeType = "text/plain")]
public class MainActivity : MauiAppCompatActivity
{
    protected override void OnStart()
    {
        base.OnStart();

        try
        {
            var dataString = Intent?.DataString;
            if (!string.IsNullOrEmpty(dataString))
            {
                var parts = dataString.Split("&");
                foreach (var item in parts)
                {
                    var nameandValue = item.Split("=");
                    // Segments with no "=" or with more than one are ignored; for example,
                    // "dbname=test.db&disableSync=1" sets DbName to "test.db" and
                    // DisableUploadSync to true.
                    if (nameandValue.Length == 2)
                    {
                        if (nameandValue[0] == "dbname" && IsPlainFileName(nameandValue[1]))
                        {
                            EnvironmentSettings.DbName = nameandValue[1];
                        }
                        if (nameandValue[0] == "disableSync")
                        {
                            EnvironmentSettings.DisableUploadSync = true;
                        }
                    }
                }
            }
        }
        catch (Exception)
        {
        }
    }

    // Accepts only a single file name with no directory part: "x.db" passes, while "", "..",
    // "../x.db", "sub/x.db" and "sub\x.db" are rejected.
    private static bool IsPlainFileName(string name)
    {
        return !string.IsNullOrWhiteSpace(name)
            && name != "." && name != ".."
            && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0
            && name.IndexOf('/') < 0 && name.IndexOf('\\') < 0
            && Path.GetFileName(name) == name;
    }
}
