/*
 * Supplies the Android app's version string to shared Xamarin.Forms code; the assembly Dependency
 * attribute lets DependencyService resolve IAppVersionProvider to this class.
 */
using Android.Content.PM;
using PridaRio.Helpers;

[assembly: Xamarin.Forms.Dependency(typeof(PridaRio.Droid.AppVersionProvider))]
namespace PridaRio.Droid
{
    public class AppVersionProvider : IAppVersionProvider
    {
        /// <summary>
        /// Formats the version as "VersionName.VersionCode", for example "2.1.15" for version 2.1
        /// with code 15.
        /// </summary>
        public string AppVersion
        {
            get
            {
                var context = Android.App.Application.Context;
                // Queried anew on every read; flag 0 requests no optional package data, since only
                // name and code are needed.
                PackageInfo info = context.PackageManager.GetPackageInfo(context.PackageName, 0);
                return $"{info.VersionName}.{info.VersionCode}";
            }
        }
    }
}
