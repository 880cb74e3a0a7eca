/*
 * Configures the Android host for a Xamarin.Forms app. OnCreate stores the asset manager, flags a
 * development build by package name, sets up Google Analytics, and installs delegates on the
 * static App class before loading it. The FormatHtml delegate makes an HTML page self-contained by
 * inlining the stylesheet, jQuery for some item types, and each image as a base64 data URI read
 * from disk or the database. htmlWrapperDefault supplies the page head whose script and link tags
 * FormatHtml looks for.
 */
namespace PridaRio.Droid
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Text.RegularExpressions;
	using Android.App;
	using Android.Content.PM;
	using Android.Graphics;
	using Android.OS;
	using Android.Runtime;
	using Android.Util;
	using Android.Widget;
	using PridaRio.Data;
	using Plugin.GoogleAnalytics;

	[Activity(Label = "VALVITO FRG", Icon = "@drawable/icon", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
	public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsApplicationActivity
	{
		public static readonly string TrackingId = "UA-00000000-0";
		/// <summary>
		/// Null until OnCreate runs. After that it holds this activity's asset manager for static
		/// access.
		/// </summary>
		public static Android.Content.Res.AssetManager _assetManager;
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			_assetManager = this.Assets;

			App.IsDevelopment = (this.PackageName == "com.valvito.frg.x2015.dev");

			// All analytics settings must be filled in before InitTracker is called.
			GoogleAnalytics.Current.Config.AppVersion = new AppVersionProvider().AppVersion;
			GoogleAnalytics.Current.Config.AppId = "com.valvito.frg.2015";
			GoogleAnalytics.Current.Config.AppName = "PridaRio";
			GoogleAnalytics.Current.Config.ReportUncaughtExceptions = true;
			GoogleAnalytics.Current.Config.TrackingId = TrackingId;
			GoogleAnalytics.Current.InitTracker();

			// Set the libraryPath as a static member of the App class so it may be easily accessed anywhere in your Xamarin.Forms application.
			App.LibraryPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
			// baseUrl is built from the MyDocuments folder before LibraryPath is reassigned on the
			// next line.
			App.baseUrl = Path.Combine(App.LibraryPath, "html");
			App.LibraryPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal).Replace(".config", "");
			App.FormatHtml = async (item, baseUrl, src) =>
			{
				DataFile cssFile = await App.Database.GetDataFile("html/css/frg.css");
				// Only these two item types get jQuery inlined. The wrapper's script tag is
				// swapped for the data of the stored jQuery file.
				if (item.ItemType == "DTP" || item.ItemType == "InfectionControl")
				{
					DataFile jqueryFile = await App.Database.GetDataFile("html/jquery-1.11.1.min.js");
					src = src.Replace("<script src='html/jquery-2.1.1.min.js'></script>", "<script>" + jqueryFile.Data + "</script>");
				}
				// The search strings must match the wrapper's tags character for character, or
				// nothing is replaced.
				src = src.Replace("<link href='html/css/frg.css' rel='stylesheet' type='text/css' />",
					"<style>" + cssFile.Data + "\r\n\t\t\t</style>");
				Android.Views.Display display = WindowManager.DefaultDisplay;
				var size = new Point();
				display.GetSize(size);

				var metrics = new Android.Util.DisplayMetrics();
				WindowManager.DefaultDisplay.GetMetrics(metrics);
				// Width in density-independent pixels, less 20 for padding. For example, 1080 px at
				// a density of 3.0 gives 360, then 340.
				double width = (double)metrics.WidthPixels / metrics.Density;
				width -= 20; //accounts for padding
				// Group 1 captures "<img" and any attributes before src, and group 2 captures the
				// src value. Attributes after src are dropped when the tag is rebuilt.
				var imgReg = new Regex("(<img[^>]*)src=\"(.*?)\"[^>]*\\>");
				var items = new List<Match>();
				// Matches are stored last-first. Replacing from the end of the string backward
				// keeps the indices of earlier matches valid.
				foreach (Match s in imgReg.Matches(src))
				{
					items.Insert(0, s);
				}
				List<string> fileNames = (await App.Database.GetFileNames()).ToList();

				foreach (Match match in items)
				{
					if (match.Captures.Count > 0)
					{
						// A file on disk under baseUrl takes precedence over a database copy, and
						// it is labelled image/jpg whatever its format.
						var path = Path.Combine(App.baseUrl, match.Groups[2].Value);
						if (File.Exists(path))
						{
							var bytes = await File.ReadAllBytesAsync(path);
							var data = Convert.ToBase64String(bytes);
							src = src.Remove(match.Index, match.Length);
							src = src.Insert(match.Index, match.Groups[1].Value + "src=\"data:image/jpg;base64," + data + "\"/>");
						}
						else if (fileNames.Any(f => f.Equals("html/" + match.Groups[2].Value, StringComparison.CurrentCultureIgnoreCase)))
						{
							DataFile file;
							file = await App.Database.GetDataFile("html/" + match.Groups[2].Value);
							if (file != null)
							{
								src = src.Remove(match.Index, match.Length);
								// A tag whose leading attributes contain "100%" is replaced by one
								// with a fixed pixel width, and its other attributes are dropped.
								// For example, a width of 340 gives style='width:340px'.
								if (match.Groups[1].Value.Contains("100%")) //width:100% in the style attribute not working for some reason
								{
									src = src.Insert(match.Index, "<img style='width:" + width.ToString() + "px' src=\"data:" + file.DataType + ";base64," + file.Data + "\"/>");
								}
								else
								{
									// file.Data is inserted unchanged after ";base64,".
									src = src.Insert(match.Index, match.Groups[1].Value + "src=\"data:" + file.DataType + ";base64," + file.Data + "\"/>");
								}
							}
						}
					}
				}

				return src;
			};
			App.Wrapper = htmlWrapperDefault;

			// Accesses the asset from the native Android project
			App.CopyFile = (filename, destination, overwrite) =>
			{
				string destinationPath = Path.Combine(destination, filename);
				// An existing destination is deleted only when overwrite is true. Otherwise the
				// method returns false and copies nothing.
				if (File.Exists(destinationPath))
				{
					if (overwrite)
					{
						File.Delete(destinationPath);
					}
					else
					{
						return false;
					}
				}

				using (var input = this.Assets.Open(filename))
				{
					using (var output = File.Create(destinationPath))
						input.CopyTo(output);
				}
				return true;
			};
			// Forms must be initialized before LoadApplication. The App statics above are set
			// first, so they already exist when App is constructed.
			global::Xamarin.Forms.Forms.Init(this, bundle);
			LoadApplication(new App());
		}

		/// <summary>
		/// The string ends after the opening body tag. Its script makes each h3 toggle the element
		/// after it. When an h3 is opened and its top lies more than half a window height below the
		/// scroll position, the page scrolls to put it mid-window.
		/// </summary>
		private string htmlWrapperDefault = "\r\n<!DOCTYPE html>\r\n<html xmlns=\"http://www.w3.org/1999/xhtml\">\r\n<head>\r\n\t<meta name=\"viewport\" content=\"width=device-width, initial-scale=1\">\r\n\t<script src='html/jquery-2.1.1.min.js'></script>\r\n\t<link href='html/css/frg.css' rel='stylesheet' type='text/css' />\r\n    <script type=\"text/javascript\">\r\n        jQuery(document).ready(function () {\r\n            $('h3').click(function () {\r\n                var self = this;\r\n                var isVisible = $(self).next().is(\":visible\");\r\n                $(this).next().slideToggle();\r\n                if (!isVisible && $(self).offset().top - $(window).height() / 2 > $(window)[0].scrollY) {\r\n                    $(\"html, body\").animate({ scrollTop: $(self).offset().top - $(window).height() / 2 });\r\n                }\r\n            });\r\n        });\r\n    </script>\r\n</head>\r\n<body>\r\n";
	}
}
