// Stand-in for Plugin.GoogleAnalytics, which no registry here serves: it sends nothing, and writes
// each page view and exception as a line instead.
using System;

namespace Plugin.GoogleAnalytics
{
    public class GoogleAnalytics
    {
        public static GoogleAnalytics Current { get; } = new GoogleAnalytics();

        public TrackerConfig Config { get; } = new TrackerConfig();

        public Tracker Tracker { get; private set; }

        public void InitTracker()
        {
            Tracker = new Tracker();
        }
    }

    public class TrackerConfig
    {
        public string AppVersion { get; set; }
        public string AppId { get; set; }
        public string AppName { get; set; }
        public string TrackingId { get; set; }
        public bool ReportUncaughtExceptions { get; set; }
    }

    public class Tracker
    {
        public void SendView(string screenName)
        {
            Console.WriteLine($"analytics: view {screenName}");
        }

        public void SendException(string description, bool isFatal)
        {
            Console.WriteLine($"analytics: exception {description}" + (isFatal ? " (fatal)" : ""));
        }
    }
}
