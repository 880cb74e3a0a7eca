/*
 * Shows a WebItem's HTML in a local web view, using a base URL built from the platform base path
 * and the item's Url.
 */
using Xamarin.Forms;

namespace PridaRio
{
	public class WebsiteView : BaseView
	{
		public WebsiteView (WebItem item)
		{
			DependencyService.Get<IAnalytics>().SetPageView (item.Name);
			BindingContext = item;
			LocalWebView wbv = new LocalWebView ();
			// On iOS the item's Url sits under an "html" folder. On other platforms a trailing
			// slash is added, so relative links resolve inside the item's folder.
			string baseUrl = Device.RuntimePlatform == Device.iOS
				? System.IO.Path.Combine (DependencyService.Get<IBaseUrl> ().Get (), "html", item.Url)
				: System.IO.Path.Combine (DependencyService.Get<IBaseUrl> ().Get (), item.Url) + "/";
			wbv.Source = new HtmlWebViewSource () { BaseUrl = baseUrl, Html = item.Html };
			NavigationPage.SetBackButtonTitle (this, "aaa");
			Title = (item.Name ?? "").Replace ("&reg;", "®");
			Content = wbv;
		}
	}
}
