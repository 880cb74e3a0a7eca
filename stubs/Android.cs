// Stand-in for the Android host (Mono.Android): the types and members that the Android head calls,
// and the namespaces it imports. The installed app is the program's output folder: its manifest is
// AndroidManifest.xml there and its assets are under Assets/. The main thread is a queue that
// Looper.Loop runs, and the display has a fixed size.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    public static class Application
    {
        /// <summary>The installed app, as its manifest describes it.</summary>
        public static Context Context { get; } = new Context();
    }

    public class Activity : Context
    {
        public IWindowManager WindowManager { get; } = new WindowManagerImpl();

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        internal void Create(Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState);
        }

        class WindowManagerImpl : IWindowManager
        {
            public Display DefaultDisplay { get; } = new Display();
        }
    }
}

namespace Android.Content
{
    public class Context
    {
        static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
        static readonly XElement Manifest = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml")).Root;

        public string PackageName => (string)Manifest.Attribute("package");

        public PackageManager PackageManager { get; } = new PackageManager(new PackageInfo
        {
            VersionName = (string)Manifest.Attribute(AndroidNs + "versionName"),
            VersionCode = (int)Manifest.Attribute(AndroidNs + "versionCode")
        });

        public AssetManager Assets { get; } = new AssetManager();

        /// <summary>Does what the launcher does: creates the activity and calls its OnCreate.</summary>
        public void StartActivity(Intent intent)
        {
            Looper.MainThread = Thread.CurrentThread;
            var activity = (Android.App.Activity)Activator.CreateInstance(intent.Type);
            activity.Create(null);
        }
    }

    public class Intent
    {
        public Intent(Context packageContext, Type type)
        {
            Type = type;
        }

        internal Type Type { get; }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400
    }

    [Flags]
    public enum PackageInfoFlags
    {
    }

    public class PackageInfo
    {
        public string VersionName { get; set; }
        public int VersionCode { get; set; }
    }

    public class PackageManager
    {
        readonly PackageInfo info;

        internal PackageManager(PackageInfo info)
        {
            this.info = info;
        }

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            return info;
        }
    }
}

namespace Android.Content.Res
{
    public class AssetManager
    {
        public Stream Open(string fileName)
        {
            return File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Assets", fileName));
        }
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }

    /// <summary>
    /// The main thread's queue: work posted from any thread, each item run in turn, at its time, on
    /// the thread that runs Loop.
    /// </summary>
    public static class Looper
    {
        static readonly object gate = new object();
        static readonly List<(DateTime due, Action action)> queue = new List<(DateTime, Action)>();

        internal static Thread MainThread;

        internal static bool IsMainThread => Thread.CurrentThread == MainThread;

        internal static void Post(Action action, TimeSpan delay = default)
        {
            lock (gate)
            {
                var due = DateTime.UtcNow + delay;
                var at = queue.FindIndex(item => item.due > due);
                queue.Insert(at < 0 ? queue.Count : at, (due, action));
                Monitor.PulseAll(gate);
            }
        }

        /// <summary>
        /// Runs the queue on this thread until nothing has been run for <paramref name="idle"/>.
        /// </summary>
        public static void Loop(TimeSpan idle)
        {
            MainThread = Thread.CurrentThread;
            var lastWork = DateTime.UtcNow;
            while (true)
            {
                Action next = null;
                lock (gate)
                {
                    var now = DateTime.UtcNow;
                    if (queue.Count > 0 && queue[0].due <= now)
                    {
                        next = queue[0].action;
                        queue.RemoveAt(0);
                    }
                    else
                    {
                        if (queue.Count == 0 && now - lastWork >= idle)
                            return;
                        Monitor.Wait(gate, queue.Count > 0 ? queue[0].due - now : lastWork + idle - now);
                        continue;
                    }
                }
                next();
                lastWork = DateTime.UtcNow;
            }
        }
    }
}

namespace Android.Views
{
    public interface IWindowManager
    {
        Display DefaultDisplay { get; }
    }

    /// <summary>A phone screen of 1080 by 1920 pixels at a density of 3.</summary>
    public class Display
    {
        public void GetSize(Android.Graphics.Point outSize)
        {
            outSize.X = 1080;
            outSize.Y = 1920;
        }

        public void GetMetrics(Android.Util.DisplayMetrics outMetrics)
        {
            outMetrics.WidthPixels = 1080;
            outMetrics.Density = 3f;
        }
    }
}

namespace Android.Graphics
{
    public class Point
    {
        public int X { get; set; }
        public int Y { get; set; }
    }
}

namespace Android.Util
{
    public class DisplayMetrics
    {
        public int WidthPixels { get; set; }
        public float Density { get; set; }
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android.Webkit
{
    public class WebView
    {
        public WebSettings Settings { get; } = new WebSettings();
    }

    public class WebSettings
    {
        public bool UseWideViewPort { get; set; }
        public bool BuiltInZoomControls { get; set; }
        public bool DisplayZoomControls { get; set; }

        public void SetSupportZoom(bool support)
        {
        }
    }
}

// Imported by the app's files, which use none of their types.
namespace Android.Widget
{
    class Imported
    {
    }
}

namespace Java.Interop
{
    class Imported
    {
    }
}
