/*
 * Launcher activity shown with the splash theme that immediately starts MainActivity. NoHistory
 * keeps it off the back stack, so pressing back from the main screen does not return to it.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;

namespace PridaRio.Droid
{
    [Activity(Label = "VALVITO FRG"
            , MainLauncher = true
            , NoHistory = true
            , Theme = "@style/Theme.Splash"
            , ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class SplashScreen : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Intent mainActivity = new Intent(this, typeof(MainActivity));
            StartActivity(mainActivity);

        }
    }
}
