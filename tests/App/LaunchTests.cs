/*
 * Checks what the shared app host leaves behind after launch: the bundled files and database
 * unpacked into the documents folder, the first page and its list, the menu, and the lines printed
 * for pages and analytics. Both test classes take the one AppHost instance through the "App"
 * collection. They inspect what that instance has already done rather than setting up their own.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using PridaRio.Views;
using Xunit;
using static PridaRio.FRGItemDatabase;

namespace PridaRio.Tests
{
    /// <summary>
    /// Declares the "App" collection. xUnit creates one AppHost for it, hands that instance to
    /// every class marked [Collection("App")], and runs those classes one after another rather than
    /// in parallel.
    /// </summary>
    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<AppHost>
    {
    }

    [Collection("App")]
    public class LaunchTests
    {
        readonly AppHost app;

        public LaunchTests(AppHost app)
        {
            this.app = app;
        }

        [Fact]
        public async Task Launch_puts_the_bundled_data_in_place_and_shows_the_DTP_list()
        {
            Assert.True(File.Exists(Path.Combine(app.Documents, "Version.txt")));
            Assert.True(File.Exists(Path.Combine(app.Documents, "frg.db3")));
            Assert.True(File.Exists(Path.Combine(app.Documents, "html", "images", "ppe.png")));
            // No __MACOSX folder may appear among the unpacked html files.
            Assert.False(Directory.Exists(Path.Combine(app.Documents, "html", "__MACOSX")));
            // Infection Control items come back in database order under an empty filter, and their
            // names are paths of the form folder/index.html.
            var infection = await App.Database.GetWebItemsByType(WebItemType.InfectionControl, "");
            Assert.Equal(new[] { "InfectionControl_HandHygiene/index.html", "InfectionControl_PPE/index.html" }, infection.Select(item => item.Name));

            var dtp = Assert.IsType<DTPView>(app.LaunchPage);
            // The list fills asynchronously, so the test pumps until WebItems has items. A null
            // WebItems counts as not yet loaded, because ?. makes the comparison false.
            AppHost.Pump(() => dtp.ViewModel.WebItems?.Count > 0);
            Assert.Equal(new[] { "Adrenaline", "Methoxyflurane (Penthrox®)", "Glyceryl Trinitrate" }, dtp.ViewModel.WebItems.Select(item => item.Name));
            // The home page's menu offers seven sections.
            Assert.Equal(7, ((HomeViewModel)AppHost.Home.BindingContext).MenuItems.Count);
            Assert.Contains("page: FRG", AppHost.Output);
            Assert.Contains("page: Drug Therapy Protocols", AppHost.Output);
        }

        [Fact]
        public void Analytics_receives_the_page_views_and_the_failed_update_check()
        {
            Assert.Contains("analytics: view DTPs", AppHost.Output);
            // Only the prefix is asserted, because the text after the dash comes from the failure
            // of the update check.
            Assert.Contains("analytics: exception CheckForUpdate - ", AppHost.Output);
        }
    }
}
