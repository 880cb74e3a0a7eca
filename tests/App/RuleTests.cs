/*
 * Checks the rules of the database layer and of App.FormatHtml directly. DatabaseRuleTests gives
 * each test a new SQLite file in the temp folder behind its own FRGItemDatabase, so the app's
 * database is never touched. xUnit creates a new instance per test, and Dispose closes and deletes
 * that file. FormatHtmlRuleTests use the app's database and documents folder through the shared
 * "App" fixture and remove any file they add.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SQLite;
using Xamarin.Forms;
using Xunit;
using static PridaRio.FRGItemDatabase;

namespace PridaRio.Tests
{
    [Collection("App")]
    public class DatabaseRuleTests : IDisposable
    {
        /// <summary>
        /// A new GUID per instance, and xUnit creates one instance per test, so no two tests share
        /// a file.
        /// </summary>
        readonly string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".db3");
        readonly SQLiteAsyncConnection connection;
        readonly FRGItemDatabase database;

        public DatabaseRuleTests()
        {
            connection = new SQLiteAsyncConnection(path);
            database = new FRGItemDatabase(connection);
        }

        public void Dispose()
        {
            // Closes the connection before deleting its file; Wait blocks because Dispose cannot
            // await.
            connection.CloseAsync().Wait();
            File.Delete(path);
        }

        /// <summary>
        /// Returns the names of one type's items under a filter, in the order the database returns
        /// them.
        /// </summary>
        async Task<string[]> Names(WebItemType type, string filter)
        {
            return (await database.GetWebItemsByType(type, filter)).Select(item => item.Name).ToArray();
        }

        [Fact]
        public async Task Items_by_type_match_the_type_and_a_filter_on_name_or_html_in_id_order()
        {
            await database.SaveWebItem(new WebItem { Name = "Oxygen", ItemType = "DTP", Html = "<p>mask</p>" });
            await database.SaveWebItem(new WebItem { Name = "Morphine", ItemType = "DTP", Html = "<p>IV or IM</p>" });
            await database.SaveWebItem(new WebItem { Name = "IV access", ItemType = "Check", Html = "" });
            await database.SaveWebItem(new WebItem { Name = "Ivabradine", ItemType = "DTP", Html = "" });

            // A blank filter matches every DTP, returned in insertion (id) order; the Check item
            // is left out.
            Assert.Equal(new[] { "Oxygen", "Morphine", "Ivabradine" }, await Names(WebItemType.DTP, " "));
            // "iv" matches Morphine through its HTML "IV or IM" and Ivabradine through its name,
            // so matching ignores case; Oxygen has neither.
            Assert.Equal(new[] { "Morphine", "Ivabradine" }, await Names(WebItemType.DTP, "iv"));
            // A null filter behaves like no filter.
            Assert.Equal(new[] { "IV access" }, await Names(WebItemType.Check, null));
        }

        [Fact]
        public async Task Saving_inserts_new_items_updates_stored_ones_and_replaces_files_by_name()
        {
            var item = new WebItem { Name = "Aspirin", ItemType = "DTP" };
            await database.SaveWebItem(item);
            // Inserting a new item sets its Id.
            Assert.NotEqual(0, item.Id);
            item.Name = "Aspirin 300 mg";
            // Saving an item that already has an Id updates that row and returns the same Id, so
            // only one row remains.
            Assert.Equal(item.Id, await database.SaveWebItem(item));
            Assert.Equal(new[] { "Aspirin 300 mg" }, await Names(WebItemType.DTP, ""));

            await database.SaveWebItem(new DataFile { Name = "html/a.css", Data = "old", DataType = "text/css" });
            // A DataFile whose name is already stored replaces the stored one: one name remains,
            // holding the newer data.
            await database.SaveWebItem(new DataFile { Name = "html/a.css", Data = "new", DataType = "text/css" });
            Assert.Equal(new[] { "html/a.css" }, await database.GetFileNames());
            Assert.Equal("new", (await database.GetDataFile("html/a.css")).Data);

            await database.SaveWebItem(new WebItem { Name = "GCS", ItemType = "Check" });
            // Deleting by type removes only DTP rows and leaves the Check item.
            await database.DeleteWebItemsByType(WebItemType.DTP);
            Assert.Empty(await Names(WebItemType.DTP, ""));
            Assert.Equal(new[] { "GCS" }, await Names(WebItemType.Check, ""));
        }

        [Fact]
        public async Task Version_is_1_0_until_one_is_set_and_setting_replaces_it()
        {
            // With no version row stored, version 1.0 is returned.
            Assert.Equal("1.0", (await database.GetCurrentVersion()).Version);
            await database.SetCurrentVersion(new DatabaseVersion { Major = 1, Minor = 4 });
            await database.SetCurrentVersion(new DatabaseVersion { Major = 2, Minor = 1, PublishDate = "11/02/2026" });
            // Each set replaces the stored row, so only one row remains after two sets.
            Assert.Equal(1, await connection.Table<DatabaseVersion>().CountAsync());
            var version = await database.GetCurrentVersion();
            Assert.Equal("2.1", version.Version);
            Assert.Equal("11/02/2026", version.PublishDate);
        }
    }

    [Collection("App")]
    public class FormatHtmlRuleTests
    {
        readonly AppHost app;

        public FormatHtmlRuleTests(AppHost app)
        {
            this.app = app;
        }

        [Fact]
        public async Task An_image_in_the_library_folder_comes_before_the_database_copy()
        {
            var adrenaline = (await App.Database.GetWebItemsByType(WebItemType.DTP, "Adrenaline")).Single();
            var html = App.Wrapper + adrenaline.Html + "</body></html>";
            var file = Path.Combine(app.Documents, "html", "images", "adrenaline.png");
            // Puts three bytes at html/images/adrenaline.png; finally deletes the file so other
            // tests see the database copy again.
            File.WriteAllBytes(file, new byte[] { 1, 2, 3 });
            try
            {
                var formatted = await App.FormatHtml(adrenaline, DependencyService.Get<IBaseUrl>().Get(), html);
                // The folder's file wins over the database's PNG: bytes 1, 2, 3 appear as base64
                // AQID, typed jpg and at full width.
                Assert.Contains("<img style=\"width:100%\" src=\"data:image/jpg;base64,AQID\"/>", formatted);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public async Task Each_image_on_a_line_is_replaced_and_the_text_around_it_stays()
        {
            var adrenaline = (await App.Database.GetWebItemsByType(WebItemType.DTP, "Adrenaline")).Single();
            // Two img tags on one line, the second with its own style, with text before, between
            // and after them.
            var html = "<p>Ampoule: <img src=\"images/adrenaline.png\" /> or <img style=\"width:100%\" src=\"images/adrenaline.png\" /> in full.</p>";
            var image = "src=\"data:image/png;base64," + (await App.Database.GetDataFile("html/images/adrenaline.png")).Data + "\"/>";
            var formatted = await App.FormatHtml(adrenaline, DependencyService.Get<IBaseUrl>().Get(), html);
            // Each src and its closing " />" become the database's base64 PNG. The first tag gains
            // no style, width:100% becomes width:340px, and the surrounding text stays unchanged.
            Assert.Equal("<p>Ampoule: <img " + image + " or <img style='width:340px' " + image + " in full.</p>", formatted);
        }
    }
}
