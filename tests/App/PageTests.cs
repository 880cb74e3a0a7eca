/*
 * Drives the launched app through its menu and pages with AppHost helpers: Pick a section, type
 * into a search bar, Tap an item, go Back. It checks the lists, the filters, the HTML shown, and
 * the lines printed for pages, alerts and analytics. All classes in the "App" collection share one
 * app, so each test undoes what it changes (search text, pushed pages, the renamed table) and
 * later tests find unfiltered lists at their root pages. Printed output keeps growing across
 * tests, so assertions read only the part after a length recorded beforehand.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using PridaRio.Droid;
using PridaRio.Views;
using SQLite;
using Xamarin.Forms;
using Xunit;
using static PridaRio.FRGItemDatabase;

namespace PridaRio.Tests
{
    [Collection("App")]
    public class PageTests
    {
        readonly AppHost app;

        public PageTests(AppHost app)
        {
            this.app = app;
        }

        /// <summary>
        /// The menu's view model, reached through the home FlyoutPage's BindingContext.
        /// </summary>
        static HomeViewModel Home => (HomeViewModel)AppHost.Home.BindingContext;

        [Fact]
        public void Menu_pick_shows_the_section_highlights_it_records_it_and_reuses_it()
        {
            // Output holds everything printed since launch; keeping its length lets the asserts
            // look only at what this pick printed.
            var before = AppHost.Output.Length;
            var checks = AppHost.Pick<ChecksView>("Checks");

            Assert.Equal("Checks", AppHost.Home.Detail.Title);
            // Only the picked item gets the highlight colour 27b0e3; every other menu item must be
            // white.
            Assert.All(Home.MenuItems, item => Assert.Equal(item.Title == "Checks" ? Color.FromHex("27b0e3") : Color.White, item.Background));
            Assert.Contains("page: Checks", AppHost.Output.Substring(before));
            Assert.Contains("analytics: view Checks", AppHost.Output.Substring(before));
            // Picking another section and then Checks again must hand back the very same
            // ChecksView, not a new page.
            AppHost.Pick<ManualTaskingView>("Manual Tasking");
            Assert.Same(checks, AppHost.Pick<ChecksView>("Checks"));
        }

        [Fact]
        public void Menu_pick_of_the_open_section_pops_its_detail_page_and_clears_its_filter()
        {
            var dtp = AppHost.Pick<DTPView>("DTPs");
            AppHost.Pump(() => dtp.ViewModel.WebItems?.Count == 3);
            // Filtering to the one glyceryl item and tapping it leaves the DTP section with a
            // pushed detail page and an active filter.
            AppHost.SearchBarOf(dtp).Text = "glyceryl";
            AppHost.Tap(dtp, dtp.ViewModel.WebItems.Single());

            // Picking the open section again must return the same page, with the detail page
            // popped and the list back to all three items.
            Assert.Same(dtp, AppHost.Pick<DTPView>("DTPs"));
            Assert.Equal(3, dtp.ViewModel.WebItems.Count);
            // The filter is already cleared in the view model, but the search bar's text is reset
            // here so later tests start with an empty bar.
            AppHost.SearchBarOf(dtp).Text = "";
        }

        /// <summary>
        /// Each row gives the menu section, all names in load order joined by "|", a filter typed
        /// in a different case from the names, the analytics screen name used for searches, and the
        /// one name the filter should leave.
        /// </summary>
        [Theory]
        [InlineData("DTPs", "Adrenaline|Methoxyflurane (Penthrox®)|Glyceryl Trinitrate", "adren", "DTP Search", "Adrenaline")]
        [InlineData("Checks", "Glasgow Coma Scale|Blood Glucose & Ketones", "KETONES", "Checks Search", "Blood Glucose & Ketones")]
        [InlineData("Infection Control", "InfectionControl_HandHygiene/index.html|InfectionControl_PPE/index.html", "ppe", "Infection Search", "InfectionControl_PPE/index.html")]
        [InlineData("Manual Tasking", "Vehicle Check|Stretcher Lifting", "lift", "ManualTasking Search", "Stretcher Lifting")]
        public void List_loads_filters_by_name_and_opens_the_formatted_item(string section, string all, string filter, string searchView, string found)
        {
            // Picked as BaseView so one test serves every listed section; the page's
            // BindingContext is the list view model.
            var page = AppHost.Pick<BaseView>(section);
            var list = (WebItemBaseViewModel)page.BindingContext;
            AppHost.Pump(() => list.WebItems?.Count > 0);
            Assert.Equal(all.Split('|'), list.WebItems.Select(item => item.Name));

            var before = AppHost.Output.Length;
            AppHost.SearchBarOf(page).Text = filter;
            Assert.Equal(new[] { found }, list.WebItems.Select(item => item.Name));
            // A search is reported as one analytics view named from the search screen and the
            // filter, for example "DTP Search - adren".
            Assert.Contains($"analytics: view {searchView} - {filter}", AppHost.Output.Substring(before));

            var item = list.WebItems.Single();
            var details = AppHost.Tap(page, item);
            var html = AppHost.ShownHtml(details);
            Assert.Equal(found, details.Title);
            // The shown HTML is the item wrapped: it starts with a line break and a doctype,
            // contains the item's own first line, and adds a style block.
            Assert.StartsWith("\r\n<!DOCTYPE html>", html);
            Assert.Contains(item.Html.Split('\n')[0], html);
            Assert.Contains("<style>body { font-family", html);
            // The extras depend on the section: only DTPs get the expand hint and inline base64
            // PNG images 340px wide, while DTPs and Infection Control both get jQuery.
            var dtp = section == "DTPs";
            Assert.Equal(dtp, html.Contains("click on each header to expand"));
            Assert.Equal(dtp || section == "Infection Control", html.Contains("jQuery v1.11.1"));
            Assert.Equal(dtp, html.Contains("<img style='width:340px' src=\"data:image/png;base64,"));

            AppHost.Back(page);
            // A single space must bring back every item, so blank text counts as no filter; it
            // also leaves the list unfiltered for later tests.
            AppHost.SearchBarOf(page).Text = " ";
            Assert.Equal(all.Split('|'), list.WebItems.Select(item => item.Name));
        }

        [Fact]
        public async Task List_load_that_fails_shows_the_error_and_a_later_load_reads_again()
        {
            var dtp = AppHost.Pick<DTPView>("DTPs");
            AppHost.Pump(() => dtp.ViewModel.WebItems?.Count == 3);
            // Opens the app's database file directly to rename the WebItem table, so the next load
            // fails with "no such table".
            var connection = new SQLiteAsyncConnection(Path.Combine(app.Documents, "frg.db3"), storeDateTimeAsTicks: true);
            await connection.ExecuteAsync("ALTER TABLE WebItem RENAME TO WebItemAway");
            var before = AppHost.Output.Length;
            // The finally block restores the table name even if pumping throws, since later tests
            // read the same database.
            try
            {
                // Clearing first means the reload starts from an empty list.
                dtp.ViewModel.ClearAllItems();
                dtp.ViewModel.LoadItemsCommand.Execute(null);
                AppHost.Pump(() => dtp.ViewModel.IsNotBusy);
            }
            finally
            {
                await connection.ExecuteAsync("ALTER TABLE WebItemAway RENAME TO WebItem");
            }
            // A failed load must raise an alert titled Error with an OK button, which the stub
            // answers at once. It must also report the SQLite message to analytics under the
            // command's name.
            Assert.Contains("alert: Error - Unable to load data. [OK]", AppHost.Output.Substring(before));
            Assert.Contains("analytics: exception ExecuteLoadItemsCommand - no such table: WebItem", AppHost.Output.Substring(before));
            // With the table restored, running the command again must load all three items, so a
            // failure does not leave the list stuck empty.
            dtp.ViewModel.LoadItemsCommand.Execute(null);
            AppHost.Pump(() => dtp.ViewModel.WebItems.Count == 3);
        }

        [Fact]
        public void Search_lists_every_item_by_name_and_filters_on_name_or_html()
        {
            var search = AppHost.Pick<SearchView>("Search");
            // Search lists all 12 items of every type, and they must come back sorted by name.
            AppHost.Pump(() => search.ViewModel.FeedItems.Count == 12);
            var names = search.ViewModel.FeedItems.Select(item => item.Name).ToList();
            Assert.Equal(names.OrderBy(name => name), names);
            Assert.Contains("Methoxyflurane (Penthrox®)", names);

            AppHost.SearchBarOf(search).Text = "ASTH";
            Assert.Equal(new[] { "Asthma" }, search.ViewModel.FeedItems.Select(item => item.Name));
            // "compressions" appears in no item name, so finding Cardiac Arrest shows the filter
            // also searches the HTML.
            AppHost.SearchBarOf(search).Text = "compressions";
            var cardiacArrest = Assert.Single(search.ViewModel.FeedItems);
            Assert.Equal("Cardiac Arrest", cardiacArrest.Name);
            Assert.Contains("Start compressions", AppHost.ShownHtml(AppHost.Tap(search, cardiacArrest)));

            AppHost.Back(search);
            AppHost.SearchBarOf(search).Text = "";
        }

        [Fact]
        public void About_page_shows_the_guide_and_its_maker()
        {
            var about = AppHost.Pick<AboutView>("About");
            // Collects the About labels' texts in order, flattening one level of nested
            // StackLayout rows.
            var texts = about.Content.LogicalChildren.OfType<StackLayout>().Single().Children
                .SelectMany(view => view is StackLayout row ? row.Children : new[] { view })
                .OfType<Label>().Select(label => label.Text).ToList();
            Assert.StartsWith("The VALVITO Field Reference Guide is an abridged version", texts[0]);
            Assert.Equal("built by", texts[1]);
        }

        [Fact]
        public void CPG_page_lists_by_name_reloads_and_opens_an_item_under_the_base_url()
        {
            var below = AppHost.Pick<AboutView>("About");
            // The CPG page is not a menu section, so it is pushed onto the About page's navigation
            // stack.
            var cpg = new CPGView();
            below.Navigation.PushAsync(cpg);
            var viewModel = (CPGsViewModel)cpg.BindingContext;
            var feed = viewModel.FeedItems;
            AppHost.Pump(() => feed.Count == 3);
            Assert.Equal(new[] { "Asthma", "Burns", "Cardiac Arrest" }, feed.Select(item => item.Name));
            // After the toolbar's reload, the view model must keep the same collection object
            // holding the same three names.
            cpg.ToolbarItems.Single().Command.Execute(null);
            AppHost.Pump(() => viewModel.IsNotBusy);
            Assert.Same(feed, viewModel.FeedItems);
            Assert.Equal(new[] { "Asthma", "Burns", "Cardiac Arrest" }, feed.Select(item => item.Name));

            // The list is the grid's second child; tapping row 0 must open an HtmlView for the
            // first item.
            var list = (ListView)((Grid)cpg.Content).Children[1];
            list.NotifyRowTapped(0, cell: null);
            AppHost.Pump(() => AppHost.Shown is HtmlView);
            var source = (HtmlWebViewSource)((WebView)((HtmlView)AppHost.Shown).Content).Source;
            Assert.Equal("Asthma", AppHost.Shown.Title);
            Assert.Equal(feed[0].Html, source.Html);
            // The base URL is the html folder under documents as a file URL with a trailing slash,
            // so the item's relative links resolve there.
            Assert.Equal("file://" + Path.Combine(app.Documents, "html") + "/", source.BaseUrl);
            // Pops the item page and then the CPG page, returning to About for later tests.
            AppHost.Back(cpg);
            AppHost.Back(below);
        }

        [Fact]
        public async Task Website_page_shows_an_item_under_its_own_folder()
        {
            var item = (await App.Database.GetWebItemsByType(WebItemType.InfectionControl, "ppe")).Single();
            var before = AppHost.Output.Length;
            // WebsiteView bases the page on the item's own folder: the name
            // InfectionControl_PPE/index.html gives html/InfectionControl_PPE/ as the base.
            var source = (HtmlWebViewSource)((WebView)new WebsiteView(item).Content).Source;
            Assert.Equal(item.Html, source.Html);
            Assert.Equal("file://" + Path.Combine(app.Documents, "html", "InfectionControl_PPE") + "/", source.BaseUrl);
            Assert.Contains("analytics: view InfectionControl_PPE/index.html", AppHost.Output.Substring(before));
        }

        [Fact]
        public void Update_page_from_xaml_swaps_its_button_for_the_progress_text_while_busy()
        {
            // Builds the XAML page UpdateView3 with a fresh view model, without any menu
            // navigation.
            var viewModel = new UpdateViewModel();
            var page = new UpdateView3 { BindingContext = viewModel };
            var views = ((StackLayout)page.Content).Children;
            var button = views.OfType<Button>().Single();
            var busyText = views.OfType<Label>().Last();
            Assert.True(button.IsVisible);
            Assert.False(busyText.IsVisible);
            // Setting IsBusy must hide the button and show the last label; the test pumps because
            // the bindings may update later.
            viewModel.IsBusy = true;
            AppHost.Pump(() => !button.IsVisible && busyText.IsVisible);
        }
    }
}
