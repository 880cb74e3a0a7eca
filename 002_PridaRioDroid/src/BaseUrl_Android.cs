namespace PridaRio.Droid
{
    public class BaseUrl_Android : IBaseUrl
    {
        public string Get()
        {
            // App.LibraryPath must end with a separator, otherwise "html/" is joined onto the
            // folder name.
            return "file://" + App.LibraryPath + "html/";
        }
    }
}
