// The start: what Android's launcher does for the app, and no more. It gives the app a data folder
// of its own (the first argument, else "data" beside this program), starts the launcher activity
// and runs the main thread until it has been idle for a few seconds.
using System;
using System.IO;
using Android.Content;
using Android.OS;
using PridaRio.Droid;

var dataFolder = Path.GetFullPath(args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "data"));
Directory.CreateDirectory(Path.Combine(dataFolder, "Documents"));
Environment.SetEnvironmentVariable("HOME", dataFolder);

var context = Android.App.Application.Context;
context.StartActivity(new Intent(context, typeof(SplashScreen)));
Looper.Loop(TimeSpan.FromSeconds(3));
