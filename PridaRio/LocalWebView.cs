/*
 * WebView subtype with no added behaviour in this code.
 */
using Xamarin.Forms;

namespace PridaRio
{
	public class LocalWebView : WebView
	{
		public LocalWebView()
		{
		}
	}
}
