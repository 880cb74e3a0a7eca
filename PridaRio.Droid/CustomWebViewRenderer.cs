/*
 * Replaces the default renderer for every Xamarin.Forms WebView. On each element property change,
 * once the native control exists, it enables pinch zoom, hides the on-screen zoom buttons and
 * turns off the wide viewport, then lets the base renderer handle the change.
 */
using Android.Content;
using PridaRio.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using System.ComponentModel;
using Android.Webkit;
using Java.Interop;
using PridaRio;
using Android.Graphics;
using Android.Views;

[assembly: ExportRenderer(typeof(Xamarin.Forms.WebView), typeof(CustomWebViewRenderer))]
namespace PridaRio.Droid
{
    public class CustomWebViewRenderer : WebViewRenderer
    {
        public CustomWebViewRenderer(Context context) : base(context) { }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (Control != null)
            {

                Control.Settings.UseWideViewPort = false;
                Control.Settings.BuiltInZoomControls = true;
                Control.Settings.DisplayZoomControls = false;
                Control.Settings.SetSupportZoom(true);
            }

            base.OnElementPropertyChanged(sender, e);
        }
    }
}
