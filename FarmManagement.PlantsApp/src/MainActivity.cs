/*
 * Android launcher activity that hosts the MAUI app. It handles the listed configuration changes
 * itself instead of being recreated.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;

namespace FarmManagement.Plants;


[Activity(Theme = "@style/Maui.SplashTheme", MainLauncher = true, LaunchMode = LaunchMode.SingleTop, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density)]
public class MainActivity : MauiAppCompatActivity
{
}
