// Stand-in for Xamarin.Forms' Android platform (Xamarin.Forms.Platform.Android), which has no build
// for net10.0. Init gives Forms its platform services on the main-thread queue; there are no
// renderers: a page is "shown" as the renderers would show it (IsPlatformEnabled, then
// SendAppearing, and SendDisappearing on the page that left), with one line printed for each page
// shown and for each alert, which is answered with its accept button.
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    /// <summary>
    /// Every alert is printed and answered at once with true, as if its accept button were pressed;
    /// Xamarin.Forms on Android shows a dialog and waits for the user instead.
    /// </summary>
    public static class Forms
    {
        static readonly object alertSubscriber = new object();

        public static void Init(Context activity, Bundle bundle)
        {
            Device.PlatformServices = new Platform.Android.PlatformServices();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, Platform.Android.SystemResourcesProvider>();
            MessagingCenter.Unsubscribe<Page, AlertArguments>(alertSubscriber, Page.AlertSignalName);
            MessagingCenter.Subscribe<Page, AlertArguments>(alertSubscriber, Page.AlertSignalName, (page, alert) =>
            {
                Console.WriteLine($"alert: {alert.Title} - {alert.Message} [{alert.Accept ?? alert.Cancel}]");
                alert.SetResult(true);
            });
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsApplicationActivity : global::Android.App.Activity
    {
        protected void LoadApplication(Application application)
        {
            Screen.Show(application.MainPage);
        }
    }

    public class WebViewRenderer
    {
        public WebViewRenderer(Context context)
        {
        }

        public global::Android.Webkit.WebView Control { get; } = new global::Android.Webkit.WebView();

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
    }

    /// <summary>Shows pages as the renderers do, following Detail and the navigation stacks.</summary>
    static class Screen
    {
        internal static void Show(Page page)
        {
            if (page == null)
                return;
            page.IsPlatformEnabled = true;
            page.PropertyChanging += OnPageChanging;
            page.PropertyChanged += OnPageChanged;
            if (page is FlyoutPage flyout)
            {
                Show(flyout.Flyout);
                Show(flyout.Detail);
            }
            else if (page is NavigationPage navigation)
                Show(navigation.CurrentPage);
            else
                Console.WriteLine($"page: {page.Title}");
            page.SendAppearing();
        }

        static void Hide(Page page)
        {
            if (page == null)
                return;
            page.PropertyChanging -= OnPageChanging;
            page.PropertyChanged -= OnPageChanged;
            if (page is FlyoutPage flyout)
            {
                Hide(flyout.Flyout);
                Hide(flyout.Detail);
            }
            else if (page is NavigationPage navigation)
                Hide(navigation.CurrentPage);
            page.SendDisappearing();
        }

        static void OnPageChanging(object sender, PropertyChangingEventArgs e)
        {
            if (e.PropertyName == nameof(FlyoutPage.Detail))
                Hide(((FlyoutPage)sender).Detail);
            else if (e.PropertyName == nameof(NavigationPage.CurrentPage))
                Hide(((NavigationPage)sender).CurrentPage);
        }

        static void OnPageChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(FlyoutPage.Detail))
                Show(((FlyoutPage)sender).Detail);
            else if (e.PropertyName == nameof(NavigationPage.CurrentPage))
                Show(((NavigationPage)sender).CurrentPage);
        }
    }

    class PlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => !Looper.IsMainThread;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// Always Light in this stub, whereas Xamarin.Forms on Android reads the theme from the
        /// device's UI mode.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action)
        {
            Looper.Post(action);
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Looper.Post(() =>
            {
                if (callback())
                    StartTimer(interval, callback);
            }, interval);
        }

        public Assembly[] GetAssemblies()
        {
            return AppDomain.CurrentDomain.GetAssemblies();
        }

        /// <summary>Android's default text sizes, in scaled pixels.</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                default: return 14;
            }
        }

        public string GetHash(string input)
        {
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(input)));
        }

        public string GetMD5Hash(string input)
        {
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));
        }

        public Color GetNamedColor(string name) => Color.Default;

        /// <summary>
        /// Throws in this stub, so any animation fails, whereas Xamarin.Forms on Android returns a
        /// ticker that drives animations.
        /// </summary>
        public Ticker CreateTicker() => throw new NotSupportedException("No animations without a screen.");

        /// <summary>
        /// Throws in this stub, whereas Xamarin.Forms on Android fetches the URI's content over
        /// HTTP.
        /// </summary>
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();

        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

        public void OpenUriAction(Uri uri) => throw new NotSupportedException();

        public void QuitApplication() => throw new NotSupportedException();

        /// <summary>
        /// Returns an empty size request without measuring anything, unlike Xamarin.Forms on
        /// Android, which measures the native view.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest();
    }

    class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
