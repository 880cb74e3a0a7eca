/*
 * Runs the update tests against one app that was launched with its update server already up,
 * shared by every test class in the "Updated app" collection. The fixture waits until the start-up
 * update's alert appears in the captured console output before any test runs. The tests then read
 * the database, the menu pages and that output. Some tests change shared state: the stored
 * version, App.urlRoot or the running server. Those tests restore it in a finally block so later
 * tests still see version 1.1 and the usual server.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using PridaRio.Droid;
using PridaRio.Helpers;
using PridaRio.Views;
using Xamarin.Forms;
using Xunit;
using static PridaRio.FRGItemDatabase;

namespace PridaRio.Tests
{
    /// <summary>The app launched with the update server up, once its start-up update has shown.</summary>
    public class UpdatedAppHost : AppHost
    {
        /// <summary>
        /// The base constructor has already started the server, because StartServerFirst is true,
        /// and has waited for the first navigation page. This constructor adds a wait for the
        /// update's alert, which is written to Output.
        /// </summary>
        public UpdatedAppHost()
        {
            Pump(() => Output.Contains("alert: Updated"));
            // Captures the detail page at the moment the update alert appeared, so the first test
            // can check which page the app went to after updating.
            PageAfterUpdate = Shown;
        }

        public Page PageAfterUpdate { get; }

        /// <summary>
        /// Read by the base constructor before the splash screen starts. It returns a constant, so
        /// calling the override from the base constructor is fine.
        /// </summary>
        protected override bool StartServerFirst => true;
    }

    /// <summary>
    /// xUnit builds a single UpdatedAppHost for every class in this collection and disposes it
    /// after the last of them.
    /// </summary>
    [CollectionDefinition("Updated app")]
    public class UpdatedAppCollection : ICollectionFixture<UpdatedAppHost>
    {
    }

    [Collection("Updated app")]
    public class UpdateTests
    {
        readonly UpdatedAppHost app;

        public UpdateTests(UpdatedAppHost app)
        {
            this.app = app;
        }

        /// <summary>
        /// Queries items of the given type with an empty filter and returns their names in the
        /// order the database gives them.
        /// </summary>
        static async Task<string[]> Names(WebItemType type)
        {
            return (await App.Database.GetWebItemsByType(type, "")).Select(item => item.Name).ToArray();
        }

        /// <summary>
        /// Counts whole output lines equal to the given line, ignoring trailing whitespace such as
        /// '\r'. Comparing against a count taken earlier detects a new alert even when the same
        /// text appeared before.
        /// </summary>
        static int Count(string line) => AppHost.Output.Split('\n').Count(l => l.TrimEnd() == line);

        [Fact]
        public async Task Start_up_check_imports_the_newer_version_and_picks_the_menu_again()
        {
            Assert.Contains("alert: Updated - Updated to version 1.1 [Ok]", AppHost.Output);
            Assert.Equal("1.1", (await App.Database.GetCurrentVersion()).Version);
            Assert.Equal(new[] { "Adrenaline", "Salbutamol & Ipratropium" }, await Names(WebItemType.DTP));
            Assert.Equal(new[] { "Glasgow Coma Scale", "Pain Score" }, await Names(WebItemType.Check));
            Assert.Equal(new[] { "Cleaning the Vehicle", "InfectionControl_Sharps/index.html" }, await Names(WebItemType.InfectionControl));
            Assert.Contains("<!-- November update -->", App.Wrapper);
            Assert.True(File.Exists(Path.Combine(app.Documents, "html", "images", "sharps.png")));
            Assert.IsType<SearchView>(app.PageAfterUpdate);

            var dtp = AppHost.Pick<DTPView>("DTPs");
            // The list loads asynchronously, and WebItems may still be null here, hence the ?. in
            // the wait.
            AppHost.Pump(() => dtp.ViewModel.WebItems?.Count == 2);
            Assert.Equal(new[] { "Adrenaline", "Salbutamol & Ipratropium" }, dtp.ViewModel.WebItems.Select(item => item.Name));
        }

        [Fact]
        public void Update_page_shows_the_versions_and_updates_on_request_or_shows_the_error()
        {
            var page = AppHost.Pick<UpdateView>("Update");
            var stack = (StackLayout)page.Content;
            var texts = stack.Children.OfType<Grid>().Single().Children.OfType<Label>().Select(label => label.Text).ToList();
            // The grid's labels alternate caption and value: version, version date, then app
            // version.
            Assert.Equal(new[] { "Current FRG Version:", "1.1", "FRG Version Date:", new DateTime(2026, 11, 2).ToShortDateString(), "App version:", "2.1.15" }, texts);
            var button = stack.Children.OfType<Button>().Single();
            var progress = stack.Children.OfType<ProgressBar>().Single();

            // Earlier tests may already have logged this alert, so only an increase over this
            // baseline counts.
            var successes = Count("alert: Result - Download was successful [Ok]");
            button.SendClicked();
            // Both visibility changes happen inside the click handler, before the main loop is
            // pumped.
            Assert.False(button.IsVisible);
            Assert.True(progress.IsVisible);
            AppHost.Pump(() => Count("alert: Result - Download was successful [Ok]") == successes + 1 && button.IsVisible);
            Assert.Equal(1, progress.Progress);
            Assert.Equal("1.1", page.ViewModel.Version.Version);

            // With the server down, the next click has to fail. The finally block restarts the
            // server on the same port so later tests can still reach it.
            app.Server.Stop();
            try
            {
                button.SendClicked();
                AppHost.Pump(() => AppHost.Output.Contains("alert: Error - Download Failed [Ok]") && button.IsVisible);
            }
            finally
            {
                app.Server.Start();
            }
        }

        [Fact]
        public async Task Check_compares_major_first_then_minor_and_needs_an_entry_for_this_app()
        {
            var check = DependencyService.Get<ICheckForUpdate>();
            var stored = await App.Database.GetCurrentVersion();
            var folder = Directory.CreateTempSubdirectory().FullName;
            File.WriteAllText(Path.Combine(folder, "Version.txt"), "{\"Versions\":[{\"AppVersion\":\"1\",\"Major\":9,\"Minor\":0}]}");
            var otherServer = new UpdateServer(folder);
            try
            {
                // These cases run against the main server, whose version the first test shows
                // being imported as 1.1. Stored 0.9 counts as older despite its larger minor,
                // while 1.2 and 2.0 do not count as older, so the major number decides first.
                foreach (var (major, minor, newer) in new[] { (0, 9, true), (1, 0, true), (1, 1, false), (1, 2, false), (2, 0, false) })
                {
                    await App.Database.SetCurrentVersion(new DatabaseVersion { Major = major, Minor = minor });
                    Assert.True(newer == await check.CheckForUpdate(), $"{major}.{minor}");
                }
                otherServer.Start();
                // Points the check at a server whose only entry is for app version "1". Even
                // though Major 9 is newer than the stored 0.1, the check reports no update,
                // because no entry matches this app.
                App.urlRoot = otherServer.Url;
                await App.Database.SetCurrentVersion(new DatabaseVersion { Major = 0, Minor = 1 });
                Assert.False(await check.CheckForUpdate());
            }
            finally
            {
                App.urlRoot = app.Server.Url;
                otherServer.Stop();
                Directory.Delete(folder, true);
                // Puts back the version read at the start, so later tests still see 1.1.
                await App.Database.SetCurrentVersion(stored);
            }
        }

        [Fact]
        public async Task A_failed_files_download_keeps_the_stored_version_so_the_next_check_offers_the_update_again()
        {
            var check = DependencyService.Get<ICheckForUpdate>();
            var stored = await App.Database.GetCurrentVersion();
            var folder = Directory.CreateTempSubdirectory().FullName;
            // Only these two files are served, so the version check succeeds but the files
            // download this test is named for fails.
            foreach (var name in new[] { "Version.txt", "Update.zip" })
                File.Copy(Path.Combine(AppHost.RepoRoot, "stubs", "update-server", name), Path.Combine(folder, name));
            var otherServer = new UpdateServer(folder);
            try
            {
                otherServer.Start();
                App.urlRoot = otherServer.Url;
                await App.Database.SetCurrentVersion(new DatabaseVersion { Major = 1, Minor = 0 });
                var viewModel = new UpdateViewModel();
                Assert.Null(await check.Update(viewModel));
                // The message holds a title and a text separated by '|', matching the "Error -
                // Download Failed" alert.
                Assert.Equal("Error|Download Failed", viewModel.ErrorMessage);
                // The stored version is left at 1.0, so the check on the next line still finds 1.1
                // newer.
                Assert.Equal("1.0", (await App.Database.GetCurrentVersion()).Version);
                Assert.True(await check.CheckForUpdate());
            }
            finally
            {
                App.urlRoot = app.Server.Url;
                otherServer.Stop();
                Directory.Delete(folder, true);
                await App.Database.SetCurrentVersion(stored);
            }
        }

        [Fact]
        public async Task Html_import_takes_blocks_whose_class_holds_the_name_by_their_direct_title()
        {
            // Traced: "chart wide" and "flowchart" both contain "chart" and have a direct h2, so
            // they are taken, and the entity is decoded to "&". The nested h2 is not a direct
            // child, the blank title is dropped, and "table" does not match, which leaves 2 names.
            var html = "<html><body><div class=\"chart wide\"><h2>Lift &amp; Carry</h2></div>"
                + "<div class=\"flowchart\"><h2>Ramp</h2></div>"
                + "<div class=\"chart\"><div><h2>Nested</h2></div></div>"
                + "<div class=\"chart\"><h2> </h2></div>"
                + "<div class=\"table\"><h2>Other</h2></div></body></html>";
            DataHelper.ImportHtml(new MemoryStream(Encoding.UTF8.GetBytes(html)), WebItemType.ManualTasking, "chart");
            // ImportHtml is not awaited, so the test waits until both rows have been stored.
            AppHost.Pump(() => Names(WebItemType.ManualTasking).Result.Length == 2);
            Assert.Equal(new[] { "Lift & Carry", "Ramp" }, await Names(WebItemType.ManualTasking));
        }

        [Fact]
        public async Task Update_stores_files_by_their_extension_and_skips_double_underscore_entries()
        {
            // The type expected for each extension; .js maps to "script/ecmascript" and .txt to
            // "text/text".
            var expected = new[]
            {
                ("html/css/frg.css", "text/css"), ("html/jquery-1.11.1.min.js", "script/ecmascript"), ("html/wrapper.txt", "text/text"),
                ("html/images/adrenaline-ampoule.png", "image/png"), ("html/images/syringe.jpg", "image/jpeg"), ("html/images/dose-chart.svg", "image/svg+xml")
            };
            // The stored names must be exactly these plus adrenaline.png. Any zip entry starting
            // with a double underscore must therefore be absent.
            Assert.Equal(expected.Select(file => file.Item1).Append("html/images/adrenaline.png").OrderBy(name => name), (await App.Database.GetFileNames()).OrderBy(name => name));
            foreach (var (name, type) in expected)
                Assert.Equal(type, (await App.Database.GetDataFile(name)).DataType);

            using var zip = ZipFile.OpenRead(Path.Combine(AppHost.RepoRoot, "stubs", "update-server", "Update.zip"));
            using var jpg = new MemoryStream();
            zip.GetEntry("images/syringe.jpg").Open().CopyTo(jpg);
            // Stored data is the entry's bytes in base64, so decoding it must give the zip entry
            // back byte for byte.
            Assert.Equal(jpg.ToArray(), Convert.FromBase64String((await App.Database.GetDataFile("html/images/syringe.jpg")).Data));
        }

        [Fact]
        public async Task Files_loader_writes_nothing_outside_the_html_folder()
        {
            var stream = new MemoryStream();
            // leaveOpen keeps the stream usable after the archive is disposed. "../html2" resolves
            // to a sibling folder whose name begins with "html", which would pass a check that
            // only compares path prefixes.
            using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
                foreach (var name in new[] { "../escaped.txt", "../html2/sibling.txt", "notes/inside.txt" })
                    using (var writer = new StreamWriter(zip.CreateEntry(name).Open()))
                        writer.Write(name);

            await CheckForUpdateAndroid.LoadFilesZip(stream);
            // The one entry inside the folder is written under Documents/html with its own name as
            // its content.
            Assert.Equal("notes/inside.txt", File.ReadAllText(Path.Combine(app.Documents, "html", "notes", "inside.txt")));
            Assert.False(File.Exists(Path.Combine(app.Documents, "escaped.txt")));
            Assert.False(Directory.Exists(Path.Combine(app.Documents, "html2")));
        }
    }
}
