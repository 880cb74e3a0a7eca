/*
 * Builds the fixed home menu. Seven entries are added in display order, and each takes the next Id
 * from a counter starting at 1, so DTPs gets 1 and Update gets 7. Each entry pairs a title and
 * icon file with the MenuType that decides what opens.
 */
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace PridaRio
{
    public class HomeViewModel : BaseViewModel
    {
        public ObservableCollection<HomeMenuItem> MenuItems { get; set; }

        public HomeViewModel()
        {
            CanLoadMore = true;
            // Incremented after each use, so Ids follow the order the entries are added.
            var id = 1;

            Title = "FRG";
            //Load Menu
            MenuItems = new ObservableCollection<HomeMenuItem>();
            MenuItems.Add(new HomeMenuItem { Id = id++, Title = "DTPs", MenuType = MenuType.DTPs, Icon = "DTPs.png" });
            MenuItems.Add(new HomeMenuItem { Id = id++, Title = "Checks", MenuType = MenuType.Checks, Icon = "Checks.png" });
            MenuItems.Add(new HomeMenuItem { Id = id++, Title = "Infection Control", MenuType = MenuType.InfectionPrevention, Icon = "Infection.png" });
            MenuItems.Add(new HomeMenuItem { Id = id++, Title = "Manual Tasking", MenuType = MenuType.ManualTasking, Icon = "manualtasking.png" });
            MenuItems.Add(new HomeMenuItem { Id = id++, Title = "Search", MenuType = MenuType.Search, Icon = "Search.png" });
            MenuItems.Add(new HomeMenuItem { Id = id++, Title = "About", MenuType = MenuType.About, Icon = "about.png" });
            MenuItems.Add(new HomeMenuItem { Id = id++, Title = "Update", MenuType = MenuType.Update, Icon = "Update.png" });
        }
    }
}
