using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Android.Content;
using Android.OS;
using PridaRio.Droid;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PridaRio.Tests
{
    /// <summary>
    /// The app, launched once for the test process as the example launches it: a data folder of its
    /// own, the update server's address in FRG_UPDATE_URL, and the splash screen started.
    /// </summary>
    public class AppHost : IDisposable
    {
        static readonly StringBuilder output = new StringBuilder();

        public AppHost()
        {
            Console.SetOut(TextWriter.Synchronized(new StringWriter(output)));
            DataFolder = Path.Combine(Path.GetTempPath(), "pridario-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(DataFolder, "Documents"));
            Environment.SetEnvironmentVariable("HOME", DataFolder);
            Server = new UpdateServer(Path.Combine(RepoRoot, "stubs", "update-server"));
            Environment.SetEnvironmentVariable("FRG_UPDATE_URL", Server.Url);
            if (StartServerFirst)
                Server.Start();
            var context = Android.App.Application.Context;
            context.StartActivity(new Intent(context, typeof(SplashScreen)));
            Pump(() => Home.Detail is NavigationPage);
            LaunchPage = Shown;
        }

        /// <summary>The detail page shown right after the launch.</summary>
        public Page LaunchPage { get; }

        /// <summary>Whether the update server is up when the app starts.</summary>
        protected virtual bool StartServerFirst => false;

        public string DataFolder { get; }

        public string Documents => Path.Combine(DataFolder, "Documents");

        public UpdateServer Server { get; }

        public static HomeView Home => (HomeView)App.RootPage;

        public static Page Shown => ((NavigationPage)Home.Detail).CurrentPage;

        public static ListView Menu => (ListView)((StackLayout)((ContentPage)Home.Master).Content).Children[1];

        public static string Output
        {
            get { lock (output) return output.ToString(); }
        }

        public static string RepoRoot
        {
            get
            {
                var folder = AppContext.BaseDirectory;
                while (!File.Exists(Path.Combine(folder, "PridaRio.sln")))
                    folder = Path.GetDirectoryName(folder);
                return folder;
            }
        }

        /// <summary>
        /// Runs the main thread, on this thread, until the condition holds, as a user waits for the screen.
        /// </summary>
        public static void Pump(Func<bool> until)
        {
            var deadline = DateTime.UtcNow.AddSeconds(20);
            do
                Looper.Loop(TimeSpan.FromMilliseconds(50));
            while (!until() && DateTime.UtcNow < deadline);
            Assert.True(until(), "the app did not get there in time");
        }

        /// <summary>Picks a menu entry as a tap on it does, and waits for its page.</summary>
        public static T Pick<T>(string title) where T : Page
        {
            Menu.SelectedItem = ((HomeViewModel)Home.BindingContext).MenuItems.Single(item => item.Title == title);
            Pump(() => Shown is T);
            return (T)Shown;
        }

        public static SearchBar SearchBarOf(Page page) => ((StackLayout)((ContentPage)page).Content).Children.OfType<SearchBar>().Single();

        public static CollectionView ListOf(Page page) => ((StackLayout)((ContentPage)page).Content).Children.OfType<CollectionView>().Single();

        /// <summary>Taps an item of a list page and waits for the page it opens.</summary>
        public static BlogDetailsView Tap(Page page, WebItem item)
        {
            ListOf(page).SelectedItem = item;
            Pump(() => Shown is BlogDetailsView);
            return (BlogDetailsView)Shown;
        }

        /// <summary>Goes back, as the back button does, and waits for the page below.</summary>
        public static void Back(Page to)
        {
            Shown.Navigation.PopAsync();
            Pump(() => Shown == to);
        }

        /// <summary>The HTML that a detail page shows, once it has loaded.</summary>
        public static string ShownHtml(Page page)
        {
            Pump(() => ((WebView)((ContentPage)page).Content).Source != null);
            return ((HtmlWebViewSource)((WebView)((ContentPage)page).Content).Source).Html;
        }

        public void Dispose()
        {
            Server.Stop();
            Directory.Delete(DataFolder, true);
        }
    }

    /// <summary>The stand-in update server: Python's static file server on a free local port.</summary>
    public class UpdateServer
    {
        readonly string folder;
        readonly int port;
        Process process;

        public UpdateServer(string folder)
        {
            this.folder = folder;
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
        }

        public string Url => $"http://127.0.0.1:{port}/";

        public void Start()
        {
            process = Process.Start(new ProcessStartInfo("python3", $"-m http.server --bind 127.0.0.1 {port} --directory \"{folder}\"")
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true
            });
            AppHost.Pump(() =>
            {
                try
                {
                    using (new TcpClient("127.0.0.1", port))
                        return true;
                }
                catch (SocketException)
                {
                    return false;
                }
            });
        }

        public void Stop()
        {
            if (process == null)
                return;
            process.Kill();
            process.WaitForExit();
            process = null;
        }
    }
}
