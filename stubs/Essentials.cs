// Stand-in for Xamarin.Essentials, whose package throws NotImplementedInReferenceAssemblyException
// for these members on net10.0. VersionTracking keeps its history in a file in the app's data
// folder, as Android keeps it in the app's preferences; MainThread uses the main-thread queue.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class VersionTracking
    {
        public static bool IsFirstLaunchForCurrentVersion { get; private set; }

        public static bool IsFirstLaunchForCurrentBuild { get; private set; }

        /// <summary>Records this launch's version and build, after noting whether each is new.</summary>
        public static void Track()
        {
            var context = Android.App.Application.Context;
            var info = context.PackageManager.GetPackageInfo(context.PackageName, 0);
            var build = info.VersionCode.ToString();
            var file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "shared_prefs", "versiontracking.txt");
            var launches = File.Exists(file) ? File.ReadAllLines(file).Select(line => line.Split('\t')).ToList() : new();
            IsFirstLaunchForCurrentVersion = !launches.Any(launch => launch[0] == info.VersionName);
            IsFirstLaunchForCurrentBuild = !launches.Any(launch => launch[1] == build);
            if (IsFirstLaunchForCurrentVersion || IsFirstLaunchForCurrentBuild)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.AppendAllLines(file, new[] { info.VersionName + "\t" + build });
            }
        }
    }

    public static class MainThread
    {
        public static Task InvokeOnMainThreadAsync(Func<Task> funcTask)
        {
            if (Looper.IsMainThread)
                return funcTask();
            var done = new TaskCompletionSource<bool>();
            Looper.Post(async () =>
            {
                try
                {
                    await funcTask();
                    done.SetResult(true);
                }
                catch (Exception ex)
                {
                    done.SetException(ex);
                }
            });
            return done.Task;
        }
    }
}
