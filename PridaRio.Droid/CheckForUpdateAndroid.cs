/*
 * Android version of the update service, registered with the Xamarin.Forms DependencyService.
 * CheckForUpdate reads the server's Version.txt and compares the major.minor of its app version
 * "2" entry with the version stored in the local database. Update downloads Update.zip and sends
 * four named HTML files to DataHelper.ImportHtml while storing other assets as DataFile rows. It
 * then downloads Files.zip, saving InfectionControl_ pages as WebItem rows and extracting the rest
 * under LibraryPath/html, and finally records the new version. LoadFilesZip repeats the Files.zip
 * step for a stream the caller supplies, and IsInsideFolder keeps extracted paths inside the html
 * folder.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Newtonsoft.Json;
using System.Net;
using System.Text;
using System.IO.Compression;
using System.IO;
using PridaRio.Helpers;

[assembly: Xamarin.Forms.Dependency(typeof(PridaRio.Droid.CheckForUpdateAndroid))]
namespace PridaRio.Droid
{
    public class CheckForUpdateAndroid : ICheckForUpdate
    {
        /// <summary>
        /// Returns true only when the server lists an AppVersion "2" entry newer than the stored
        /// version; a missing entry, no stored version, an equal or older version, or any exception
        /// gives false.
        /// </summary>
        public async Task<bool> CheckForUpdate()
        {
            try
            {
                using var client = new WebClient();
                var str = await client.DownloadStringTaskAsync(new Uri($"{App.urlRoot}Version.txt"));

                var version = JsonConvert.DeserializeObject<Version>(str);
                var prodVersion = version.Versions.FirstOrDefault(v => v.AppVersion == "2");
                if (prodVersion != null)
                {
                    var currentVersion = await App.Database.GetCurrentVersion();
                    if (currentVersion != null)
                    {
                        // Major is compared first and minor only on a tie: stored 3.4 against
                        // server 3.5 gives true, stored 4.0 against server 3.9 gives false, and
                        // 3.5 against 3.5 gives false.
                        if ((currentVersion.Major < prodVersion.Major) || (currentVersion.Major == prodVersion.Major && currentVersion.Minor < prodVersion.Minor))
                        {
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the message goes to analytics and the exception is swallowed, so a network
                // or parse error reads the same as "no update".
                DependencyService.Get<IAnalytics>().SetException("CheckForUpdate - " + ex.Message, false);
            }

            return false;
        }       

        /// <summary>
        /// Reports progress and outcome through viewModel: IsBusy, ProgressPercentage as a 0–1
        /// fraction, and ErrorMessage in "Kind|text" form. It returns the new DatabaseVersion, or
        /// null when any step throws.
        /// </summary>
        public async Task<DatabaseVersion> Update(UpdateViewModel viewModel)
        {
            DatabaseVersion result = null;

            try
            {
                viewModel.ProgressPercentage = 0;
                viewModel.IsBusy = true;
                using var client = new WebClient();
                var str = await client.DownloadStringTaskAsync(new Uri($"{App.urlRoot}Version.txt"));

                var version = JsonConvert.DeserializeObject<Version>(str);
                // The same AppVersion "2" entry that CheckForUpdate compares supplies the Major,
                // Minor and PublishDate recorded at the end.
                var prodVersion = version.Versions.FirstOrDefault(v => v.AppVersion == "2");

                // The handler is attached after Version.txt is read, so only the two zip downloads
                // move the bar. WebClient reports 0–100, which is scaled here to a fraction, e.g.
                // 45 becomes 0.45.
                client.DownloadProgressChanged += (sender, e) =>
                {
                    viewModel.ProgressPercentage = e.ProgressPercentage / 100.0;
                };

                var updateZip = await client.DownloadDataTaskAsync($"{App.urlRoot}Update.zip");
                if (updateZip != null)
                {
                    MemoryStream stream = new MemoryStream(updateZip);
                    var zip = ZipStorer.Open(stream, FileAccess.Read);
                    foreach (var entry in zip.ReadCentralDir())
                    {
                        // Zero-size entries, such as folder records, are skipped, and so is any
                        // entry whose name contains "__".
                        if (entry.FileSize > 0 && !entry.FilenameInZip.Contains("__"))
                        {
                            // Names are matched by suffix and ignore case, so a file at any depth
                            // ending in DTP.html goes to this import. Each of the four import
                            // branches rewinds the extracted stream before handing it over. Each
                            // also passes the view model of the matching HomeMasterView pane, or
                            // null when that pane has not been created.
                            if (entry.FilenameInZip.EndsWith("DTP.html", StringComparison.InvariantCultureIgnoreCase))
                            {
                                MemoryStream ms = new MemoryStream();
                                zip.ExtractFile(entry, ms);
                                ms.Position = 0;
                                DataHelper.ImportHtml(ms, FRGItemDatabase.WebItemType.DTP, "drug-details", HomeMasterView.dtp?.ViewModel);
                            }
                            else if (entry.FilenameInZip.EndsWith("Checks.html", StringComparison.InvariantCultureIgnoreCase))
                            {
                                MemoryStream ms = new MemoryStream();
                                zip.ExtractFile(entry, ms);
                                ms.Position = 0;
                                DataHelper.ImportHtml(ms, FRGItemDatabase.WebItemType.Check, "chart", HomeMasterView.checks?.ViewModel);
                            }
                            else if (entry.FilenameInZip.EndsWith("Infection.html", StringComparison.InvariantCultureIgnoreCase))
                            {
                                MemoryStream ms = new MemoryStream();
                                zip.ExtractFile(entry, ms);
                                ms.Position = 0;
                                DataHelper.ImportHtml(ms, FRGItemDatabase.WebItemType.InfectionControl, "infection-control", HomeMasterView.infection?.ViewModel);
                            }
                            else if (entry.FilenameInZip.EndsWith("ManualTasking.html", StringComparison.InvariantCultureIgnoreCase))
                            {
                                MemoryStream ms = new MemoryStream();
                                zip.ExtractFile(entry, ms);
                                ms.Position = 0;
                                DataHelper.ImportHtml(ms, FRGItemDatabase.WebItemType.ManualTasking, "chart", HomeMasterView.manualTasking?.ViewModel);

                            }
                            else
                            {
                                // filePath is used only to read the extension. The stored Name
                                // keeps the "html/" prefix plus the entry path, which is the key
                                // later looked up, as with "html/wrapper.txt".
                                var filePath = Path.Combine(App.LibraryPath, "html", entry.FilenameInZip);
                                MemoryStream ms = new MemoryStream();
                                zip.ExtractFile(entry, ms);
                                ms.Position = 0;
                                DataFile dataFile = new DataFile
                                {
                                    Name = Path.Combine("html", entry.FilenameInZip),
                                };
                                // Extensions are tested with ordinal ==, so ".PNG" or any
                                // extension not listed falls through and the entry is not stored.
                                // Png, jpg and svg are kept as Base64 text, css and js as UTF-8
                                // text, and txt is decoded with Encoding.Default.
                                var toSave = new byte[ms.Length];
                                if (Path.GetExtension(filePath) == ".png")
                                {
                                    ms.Read(toSave, 0, toSave.Length);
                                    dataFile.Data = Convert.ToBase64String(toSave);
                                    dataFile.DataType = "image/png";
                                    await App.Database.SaveWebItem(dataFile);
                                }
                                else if (Path.GetExtension(filePath) == ".css")
                                {
                                    ms.Read(toSave, 0, toSave.Length);
                                    dataFile.Data = Encoding.UTF8.GetString(toSave);
                                    dataFile.DataType = "text/css";
                                    await App.Database.SaveWebItem(dataFile);
                                }
                                else if (Path.GetExtension(filePath) == ".jpg")
                                {
                                    ms.Read(toSave, 0, toSave.Length);
                                    dataFile.Data = Convert.ToBase64String(toSave);
                                    dataFile.DataType = "image/jpeg";
                                    await App.Database.SaveWebItem(dataFile);
                                }
                                else if (Path.GetExtension(filePath) == ".svg")
                                {
                                    ms.Read(toSave, 0, toSave.Length);
                                    dataFile.Data = Convert.ToBase64String(toSave);
                                    dataFile.DataType = "image/svg+xml";
                                    await App.Database.SaveWebItem(dataFile);
                                }
                                else if (Path.GetExtension(filePath) == ".js")
                                {
                                    ms.Read(toSave, 0, toSave.Length);
                                    dataFile.Data = Encoding.UTF8.GetString(toSave);
                                    dataFile.DataType = "script/ecmascript";
                                    await App.Database.SaveWebItem(dataFile);
                                }
                                else if (Path.GetExtension(filePath) == ".txt")
                                {
                                    ms.Read(toSave, 0, toSave.Length);
                                    dataFile.Data = Encoding.Default.GetString(toSave);
                                    dataFile.DataType = "text/text";
                                    await App.Database.SaveWebItem(dataFile);
                                }
                            }
                        }
                    }

                    // Read back after the import so App.Wrapper picks up a wrapper.txt that
                    // arrived in this archive; when none is stored, the previous value stays.
                    var res = await App.Database.GetDataFile("html/wrapper.txt");
                    if (res != null)
                    {
                        App.Wrapper = res.Data;
                    }

                    // This value is replaced after Files.zip is processed, and only that later one
                    // is saved.
                    result = new DatabaseVersion()
                    {
                        Major = prodVersion.Major,
                        Minor = prodVersion.Minor,
                        PublishDate = prodVersion.PublishDate.ToShortDateString(),
                        UpdateDate = DateTime.Now.ToShortDateString()
                    };
                }

                //load new webitems
                var webZip = await client.DownloadDataTaskAsync($"{App.urlRoot}Files.zip");

                if (webZip != null)
                {
                    MemoryStream stream = new MemoryStream(webZip);
                    var zip = ZipStorer.Open(stream, FileAccess.Read);
                    foreach (var entry in zip.ReadCentralDir())
                    {
                        if (entry.FileSize > 0 && !entry.FilenameInZip.Contains("__"))
                        {
                            // InfectionControl_ entries become database WebItem rows typed
                            // InfectionControl. Url is the folder part of the entry name, which is
                            // empty for a top-level entry.
                            if (entry.FilenameInZip.StartsWith("InfectionControl_", StringComparison.InvariantCultureIgnoreCase))
                            {
                                MemoryStream ms = new MemoryStream();
                                zip.ExtractFile(entry, ms);
                                ms.Position = 0;
                                var bytes = new byte[ms.Length];
                                ms.Read(bytes, 0, bytes.Length);
                                var wi = new WebItem()
                                {
                                    Name = entry.FilenameInZip,
                                    Html = Encoding.Default.GetString(bytes),
                                    Url = Path.GetDirectoryName(entry.FilenameInZip),
                                    ItemType = FRGItemDatabase.WebItemType.InfectionControl.ToString()
                                };
                                await App.Database.SaveWebItem(wi);
                            }
                            else
                            {
                                var fileName = Path.Combine(App.LibraryPath, "html", entry.FilenameInZip);
                                // An entry is written to disk only when its resolved path stays
                                // inside LibraryPath/html; any other entry is dropped without
                                // notice.
                                if (IsInsideFolder(Path.Combine(App.LibraryPath, "html"), fileName))
                                {
                                    zip.ExtractFile(entry, fileName);
                                }
                            }
                        }
                    }

                    var res = await App.Database.GetDataFile("html/wrapper.txt");
                    if (res != null)
                    {
                        App.Wrapper = res.Data;
                    }

                    result = new DatabaseVersion()
                    {
                        Major = prodVersion.Major,
                        Minor = prodVersion.Minor,
                        PublishDate = prodVersion.PublishDate.ToShortDateString(),
                        UpdateDate = DateTime.Now.ToShortDateString()
                    };

                    // The version is saved only here, after both archives are processed. If either
                    // step throws, the stored version is left as it was and CheckForUpdate keeps
                    // reporting the update. The HomeMasterView cache is cleared afterwards.
                    await App.Database.SetCurrentVersion(result);
                    HomeMasterView.ClearCache();
                    viewModel.ProgressPercentage = 1;
                    viewModel.ErrorMessage = "Result|Download was successful";
                    viewModel.IsBusy = false;
                }
            }
            catch (Exception ex)
            {
                // On failure the bar is filled and busy is cleared. Release builds show a generic
                // message, while development builds show the full exception text.
                DependencyService.Get<IAnalytics>().SetException("Update - " + ex.Message, false);
                viewModel.ProgressPercentage = 1;
                if (!App.IsDevelopment)
                    viewModel.ErrorMessage = "Error|Download Failed";
                else
                    viewModel.ErrorMessage = "Error|" + ex.ToString();
                viewModel.IsBusy = false;
                return null;
            }

            return result;
        }

        /// <summary>
        /// Processes a Files.zip stream the same way Update does, but with no progress reporting
        /// and no version change. It returns true whenever it finishes, and errors surface as
        /// exceptions to the caller.
        /// </summary>
        public static async Task<bool> LoadFilesZip(Stream stream)
        {
            var zip = ZipStorer.Open(stream, FileAccess.Read);
            foreach (var entry in zip.ReadCentralDir())
            {
                if (entry.FileSize > 0 && !entry.FilenameInZip.Contains("__"))
                {
                    if (entry.FilenameInZip.StartsWith("InfectionControl_", StringComparison.InvariantCultureIgnoreCase))
                    {
                        MemoryStream ms = new MemoryStream();
                        zip.ExtractFile(entry, ms);
                        ms.Position = 0;
                        var bytes = new byte[ms.Length];
                        ms.Read(bytes, 0, bytes.Length);
                        var wi = new WebItem()
                        {
                            Name = entry.FilenameInZip,
                            Html = Encoding.Default.GetString(bytes),
                            Url = Path.GetDirectoryName(entry.FilenameInZip),
                            ItemType = FRGItemDatabase.WebItemType.InfectionControl.ToString()
                        };
                        await App.Database.SaveWebItem(wi);
                    }
                    else
                    {
                        var fileName = Path.Combine(App.LibraryPath, "html", entry.FilenameInZip);
                        if (IsInsideFolder(Path.Combine(App.LibraryPath, "html"), fileName))
                        {
                            zip.ExtractFile(entry, fileName);
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Both paths are resolved before a prefix check. The base is made to end in exactly one
        /// separator so that a sibling folder does not match. With base /data/lib/html, the check
        /// uses the prefix "/data/lib/html/": "css/site.css" passes, "/data/lib/html2/a" fails, and
        /// an entry "../frg.db3" resolving to /data/lib/frg.db3 fails too.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string fileName)
        {
            var root = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(fileName).StartsWith(root, StringComparison.Ordinal);
        }
    }
}
