/*
 * Builds the slide-out menu page: a title label above a list of menu items from the view model.
 * Picking an item highlights it, creates or reuses the matching view from a static cache, and sets
 * PageSelection, which notifies the owner with the chosen menu type. The selection is then cleared
 * so the same item can be picked again. The constructor also starts a background update check; if
 * it yields a new database version, the main thread shows an alert, stores the version in the
 * update view model, hides the menu and selects a menu item to switch pages.
 */
using System;
using System.Threading.Tasks;
using PridaRio.Views;
using Xamarin.Forms;

namespace PridaRio
{
    public class HomeMasterView : BaseView
    {
        Page pageSelection;

        /// <summary>
        /// Receives the menu type, not the page, so subscribers read PageSelection for the page
        /// itself.
        /// </summary>
        public System.Action<MenuType> PageSelectionChanged;

        public Page PageSelection {
            get => pageSelection;
            set {
                pageSelection = value;
                // Passes the menuType field, which the selection handler sets before assigning
                // this property; on the first assignment in the constructor it still holds its
                // default value.
                PageSelectionChanged?.Invoke(menuType);
            }
        }

        MenuType menuType;
        /// <summary>
        /// Static, so views are shared across HomeMasterView instances and survive a rebuild of the
        /// menu.
        /// </summary>
        public static AboutView about;
        public static DTPView dtp;
        public static SearchView search;
        public static CPGView cpg;
        public static ChecksView checks;
        public static InfectionView infection;
        public static ManualTaskingView manualTasking;
        public static UpdateView update;
        static ListView listView;

        /// <summary>
        /// Drops five of the cached views so the next selection builds fresh ones; about, infection
        /// and update are kept.
        /// </summary>
        public static void ClearCache()
        {
            dtp = null;
            search = null;
            cpg = null;
            checks = null;
            manualTasking = null;
        }

        public HomeMasterView(HomeViewModel viewModel)
        {
            if (Device.RuntimePlatform == Device.iOS)
                Icon = "slideout";
            else
                Icon = "ic_drawer";
            // The list items, and the view model later passed to CheckForUpdate, come from this
            // same viewModel.
            BindingContext = viewModel;

            var stack = new StackLayout {Spacing = 0};

            var titleStack = new ContentView { BackgroundColor = Color.Transparent };
            titleStack.Content = new Label
            {
                Margin = new Thickness(0, 30, 0, 0),
                TextColor = Color.FromHex("002a5c"),
                Text = "Field Reference Guide" + (App.IsDevelopment ? " BETA!!" : ""),
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
            };

            if (Device.RuntimePlatform == Device.iOS)
                titleStack.Padding = new Thickness(10, 30, 0, 15);
            else
                titleStack.Padding = new Thickness(10, 16, 0, 5);
            
            
            stack.Children.Add(titleStack);

            // Stored in a static field and replaced on each construction; CheckForUpdate reads
            // whichever list was built last.
            listView = new ListView();

            var cell = new DataTemplate(typeof(ListImageCell));
            cell.SetBinding(TextCell.TextProperty, "Title");
            cell.SetBinding(ImageCell.ImageSourceProperty, "Icon");
            cell.SetBinding(BackgroundColorProperty, "Background");
            listView.ItemTemplate = cell;
            listView.Footer = "";

            listView.ItemsSource = viewModel.MenuItems;


            // About is the first page shown, before the first menu item is selected below.
            if (about == null)
                about = new AboutView();

            PageSelection = about;
            listView.ItemSelected +=  (sender, args) =>
            {
                // Clearing the selection at the end of this handler raises ItemSelected again with
                // null, which this return ignores.
                if (listView.SelectedItem == null)
                    return;

                // Only the chosen item gets the highlight colour; every other item is reset to
                // white.
                foreach (var menuItem in viewModel.MenuItems)
                {
                    if (menuItem == listView.SelectedItem)
                        menuItem.Background = Color.FromHex("27b0e3");
                    else
                        menuItem.Background = Color.White;
                }

                var item = listView.SelectedItem as HomeMenuItem;
                // Must be set before PageSelection is assigned, because the setter reports this
                // field.
                menuType = item.MenuType;
                switch (item.MenuType)
                {
                    case MenuType.About:
                        if (about == null)
                            about = new AboutView();
                        PageSelection = about;
                        DependencyService.Get<IAnalytics>().SetPageView("About");
                        break;
                    case MenuType.DTPs:
                        if (dtp == null)
                            dtp = new DTPView();
                        PageSelection = dtp;
                        DependencyService.Get<IAnalytics>().SetPageView("DTPs");
                        break;
                    case MenuType.CPGs:
                        if (cpg == null)
                            cpg = new CPGView();
                        PageSelection = cpg;
                        DependencyService.Get<IAnalytics>().SetPageView("CPGs");
                        break;
                    case MenuType.Checks:
                        if (checks == null)
                            checks = new ChecksView();
                        PageSelection = checks;
                        DependencyService.Get<IAnalytics>().SetPageView("Checks");
                        break;
                    case MenuType.InfectionPrevention:
                        if (infection == null)
                            infection = new InfectionView();
                        PageSelection = infection;
                        DependencyService.Get<IAnalytics>().SetPageView("InfectionControl");
                        break;
                    case MenuType.ManualTasking:
                        if (manualTasking == null)
                            manualTasking = new ManualTaskingView();
                        PageSelection = manualTasking;
                        DependencyService.Get<IAnalytics>().SetPageView("ManualTasking");
                        break;
                    case MenuType.Search:
                        if (search == null)
                            search = new SearchView();
                        PageSelection = search;
                        DependencyService.Get<IAnalytics>().SetPageView("Search");
                        break;
                    case MenuType.Update:
                        if (update == null)
                            update = new UpdateView();
                        PageSelection = update;
                        DependencyService.Get<IAnalytics>().SetPageView("Update");
                        break;
                }

                // Without this, tapping the item that is already selected would not raise
                // ItemSelected again.
                listView.SelectedItem = null;
            };
            // Raises the handler at once, so the first menu item's page replaces About and that
            // item is highlighted.
            listView.SelectedItem = viewModel.MenuItems[0];

            stack.Children.Add(listView);

            this.Content = stack;

            // Always replaces any cached update view, so the update check below works on this
            // instance's view model.
            update = new UpdateView();
            // Runs on the thread pool; the Update method is taken from the dependency service
            // here, before the task starts.
            _ = Task.Run(() => CheckForUpdate(viewModel, DependencyService.Get<ICheckForUpdate>().Update));
        }

        /// <summary>
        /// Asks the platform service whether an update exists, runs the given update function only
        /// if so, and reacts only when that function returns a version.
        /// </summary>
        async Task CheckForUpdate(HomeViewModel viewModel, Func<UpdateViewModel, Task<DatabaseVersion>> updateFunction)
        {
            var result = await DependencyService.Get<ICheckForUpdate>().CheckForUpdate();
            if (result)
            {
                var version = await updateFunction(update.ViewModel);
                if (version != null)
                {
                    // The check runs off the UI thread, so the alert and list changes are posted
                    // to the main thread.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await DisplayAlert("Updated", $"Updated to version {version.Major}.{version.Minor}", "Ok");

                        // The handler clears SelectedItem after every selection, so this saved
                        // value is normally null and restoring it is ignored by the handler.
                        var selectedItem = listView.SelectedItem;
                        update.ViewModel.Version = version;
                        ((HomeView) Parent).HideMenu();
                        // Raises the selection handler, making MenuItems[4]'s page current; the
                        // list needs at least five items.
                        listView.SelectedItem = viewModel.MenuItems[4];
                        listView.SelectedItem = selectedItem;
                    });
                }
            }
        }
    }
}
