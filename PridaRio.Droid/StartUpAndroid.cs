/*
 * Prepares the app for use. It picks the update server root, copies the bundled Version.txt and
 * frg.db3 into the library path, and opens the SQLite database for App. On the first launch of a
 * new build or version, it also imports the bundled Files.zip through
 * CheckForUpdateAndroid.LoadFilesZip. The connection is set before that import, which saves
 * entries through App.Database.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using SQLite;
using Xamarin.Essentials;

[assembly: Xamarin.Forms.Dependency(typeof(PridaRio.Droid.StartUpAndroid))]
namespace PridaRio.Droid
{
    public class StartUpAndroid : IStartUp
    {
        public async Task Startup()
        {
            try
            {
                var dataBasePath = App.LibraryPath;
                if (App.IsDevelopment)
                {
                    App.urlRoot = "https://update-test.example/update/";
                }
                else
                {
                    App.urlRoot = "https://updates.example/updates/v2/";
                }
                // A non-null FRG_UPDATE_URL replaces either choice. File names are appended with
                // no separator, so a root ending in /v2/ yields /v2/Version.txt.
                App.urlRoot = Environment.GetEnvironmentVariable("FRG_UPDATE_URL") ?? App.urlRoot;
                var path = Path.Combine(dataBasePath, "frg.db3");
                var firstLaunch = true;

                string text = "";
                using (StreamReader sr = new StreamReader(MainActivity._assetManager.Open("Version.txt"), Encoding.UTF8))
                {
                    text = sr.ReadToEnd();
                }

                // True on the first run after an install or update; it is passed to App.CopyFile
                // for both files and gates the zip import.
                firstLaunch = VersionTracking.IsFirstLaunchForCurrentBuild || VersionTracking.IsFirstLaunchForCurrentVersion;

                App.CopyFile("Version.txt", dataBasePath, firstLaunch);
                App.CopyFile("frg.db3", dataBasePath, firstLaunch);

                // storeDateTimeAsTicks makes sqlite-net store DateTime values as tick counts.
                var connection = new SQLiteAsyncConnection(path, storeDateTimeAsTicks: true);
                App.SetDatabaseConnection(connection);

                if (firstLaunch)
                {
                    MemoryStream ms = new MemoryStream();
                    // Copies the asset into a seekable MemoryStream, because reading the zip's
                    // central directory needs random access, and rewinds it, because LoadFilesZip
                    // reads from the stream's current position.
                    using (var asset = MainActivity._assetManager.Open("Files.zip"))
                        asset.CopyTo(ms);
                    ms.Position = 0;
                    await CheckForUpdateAndroid.LoadFilesZip(ms);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
