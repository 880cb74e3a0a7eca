/*
 * Registers the Android analytics implementation with the Forms dependency service, so shared code
 * calling DependencyService.Get<IAnalytics>() reaches the plugin's current tracker.
 */
[assembly: Xamarin.Forms.Dependency(typeof(PridaRio.Droid.Analytics_Droid))]
namespace PridaRio.Droid
{
    /// <summary>
    /// Forwards page views and errors to Google Analytics.
    /// </summary>
    public class Analytics_Droid : IAnalytics
    {
        public void SetPageView(string name)
        {
            Plugin.GoogleAnalytics.GoogleAnalytics.Current.Tracker.SendView(name);
        }

        public void SetException(string message, bool isFatal)
        {
            // Callers prefix the message with their method name, as in "Update - ...".
            Plugin.GoogleAnalytics.GoogleAnalytics.Current.Tracker.SendException(message, isFatal);
        }
    }
}
