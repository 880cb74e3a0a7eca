/*
 * App is the static hub the rest of the program reaches through. It holds the one root page, the
 * one database wrapper and a few static settings and delegate slots. SetDatabaseConnection has to
 * run before any view model reads App.Database, because that property stays null until then. The
 * constructor starts version tracking and shows the shared root page.
 */
using System;
using Xamarin.Forms;
using PridaRio;
using System.Threading.Tasks;
using SQLite;
using Xamarin.Essentials;
namespace PridaRio
{
    public class App : Application
    {
        public static bool IsDevelopment = true;
        /// <summary>
        /// Backing field for RootPage; it is built on first access and reused after that.
        /// </summary>
        static Page homeView = null;
        public static Page RootPage
        {
            get
            {
                if (homeView == null)
                    homeView = new HomeView();
                return homeView;
            }
        }

        static SQLiteAsyncConnection conn;
        public static string LibraryPath;

        static FRGItemDatabase database;

        /// <summary>
        /// Static delegate slots that App itself never assigns; calling one before it is set
        /// throws.
        /// </summary>
        public static Func<string, string, bool, bool> CopyFile;
        public static string Wrapper;

        public static Func<WebItem, string, string, Task<string>> FormatHtml;

        public static string urlRoot;
        public static string baseUrl;

        public static void SetDatabaseConnection(SQLiteAsyncConnection connection)
        {
            conn = connection;
            // Each call replaces the wrapper, so code that reads Database later sees the new
            // connection.
            database = new FRGItemDatabase(conn);
        }

        public static FRGItemDatabase Database
        {
            get { return database; }
        }

        public App()
        {
            // VersionTracking records the current app version before any page is shown.
            VersionTracking.Track();
            MainPage = RootPage;
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }

    }
}
