/*
 * Shows one WebItem as HTML inside a web view. The constructor sets the title and an empty view,
 * then starts an async load that wraps, formats and assigns the HTML.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using PridaRio.Extensions;

namespace PridaRio
{
    public class BlogDetailsView : BaseView
    {
        public BlogDetailsView(WebItem item)
        {
			DependencyService.Get<IAnalytics>().SetPageView(item.Name);
            BindingContext = item;
            NavigationPage.SetBackButtonTitle(this, "aaa");
			Title = (item.Name ?? "").Replace("&reg;", "®");
			Content = new CustomWebView();
			// The load runs without being awaited, so the page appears first and the HTML fills in
			// later.
			LoadData(item).RunForget();
		}

		private async Task LoadData(WebItem item)
		{

			string baseUrl = DependencyService.Get<IBaseUrl>().Get();
			// For example, a "DTP" item gets an extra right-aligned hint before its HTML, and any
			// other type gets none.
			string html = App.Wrapper + (item.ItemType == "DTP" ? "<div style='text-align:right'><em>click on each header to expand&nbsp;</em></div>" : "") + item.Html + "</body></html>";

			html = await App.FormatHtml(item, baseUrl, html);

			((WebView)Content).Source = new HtmlWebViewSource()
			{
				BaseUrl = baseUrl,
				Html = html
			};
		}
	}
}
