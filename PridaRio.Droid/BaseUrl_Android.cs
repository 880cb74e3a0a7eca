[assembly: Xamarin.Forms.Dependency(typeof(PridaRio.Droid.BaseUrl_Android))]
namespace PridaRio.Droid
{
    public class BaseUrl_Android : IBaseUrl
    {
        public string Get()
        {
            // The trailing slash keeps relative links inside that folder.
            return "file://" + System.IO.Path.Combine(App.LibraryPath, "html") + "/";
        }
    }
}
