/*
 * Page that shows a given HTML string in a custom web view, with relative links resolved against a
 * platform-supplied base URL.
 */
using Xamarin.Forms;

namespace PridaRio
{
    public class HtmlView : BaseView
    {
        public HtmlView(string html, string title)
        {
            Title = title;

            var webView = new CustomWebView()
            {
                Source = new HtmlWebViewSource { BaseUrl = DependencyService.Get<IBaseUrl>().Get(), Html = html }
            };
            Content = webView;
        }
    }
}
