/*
 * Loads every CPG web item, sorts the items by name and shows them through the FeedItems
 * collection. The command is created on first access and reuses one task method. That method
 * refills the same collection in place, and an IsBusy guard keeps a second run from starting while
 * one is in progress.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace PridaRio
{
    public class CPGsViewModel : BaseViewModel
    {
        WebItem selectedFeedItem;

        private System.Collections.ObjectModel.ObservableCollection<WebItem> _feedItems = new System.Collections.ObjectModel.ObservableCollection<WebItem>();

        public CPGsViewModel()
        {
            Title = "CPGs";
            Icon = "blog.png";
        }

        public System.Collections.ObjectModel.ObservableCollection<WebItem> FeedItems
        {
            get { return _feedItems; }
            set
            {
                _feedItems = value;
                OnPropertyChanged("FeedItems");
            }
        }

        public WebItem SelectedFeedItem
        {
            get { return selectedFeedItem; }
            set
            {
                selectedFeedItem = value;
                OnPropertyChanged("SelectedFeedItem");
            }
        }

        private Command _loadItemsCommand;

        public Command LoadItemsCommand
        {
            get
            {
                // Created on first access and cached, so bindings always get the same Command
                // instance.
                return _loadItemsCommand ??
                (_loadItemsCommand = new Command(async () => await ExecuteLoadItemsCommand()));
            }
        }

        private async Task ExecuteLoadItemsCommand()
        {
            // A call made while a load is running returns at once and does nothing.
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                // An empty filter string means GetWebItemsByType adds no LIKE clause, so every CPG
                // row comes back.
                var items = await App.Database.GetWebItemsByType(FRGItemDatabase.WebItemType.CPG, "");
                var sortedItems = items.ToList();
                // Sorting is done in memory with culture-aware comparison, so "apple" and "Banana"
                // come out in that order, whatever their database order.
                sortedItems.Sort((c1, c2) => string.Compare(c1.Name, c2.Name, StringComparison.CurrentCulture));
                // The existing observable collection is cleared and refilled rather than replaced,
                // so a bound list gets item change events.
                FeedItems.Clear();
                foreach (var item in sortedItems)
                {
                    FeedItems.Add(item);
                }
            }
            catch (Exception ex)
            {
                // Any failure in the query or sort goes to analytics and ends in a generic alert on
                // the main page; IsBusy is reset after it either way.
                DependencyService.Get<IAnalytics>().SetException("ExecuteLoadItemsCommand - " + ex.Message, false);
                var page = Application.Current.MainPage;
                await page.DisplayAlert("Error", "Unable to load data.", "OK", "Cancel");
            }

            IsBusy = false;
        }
        

        /// <summary>
        /// Searches only the loaded items; returns null if the list is empty or the id is absent.
        /// </summary>
        public WebItem GetFeedItem(int id)
        {
            return FeedItems.FirstOrDefault(i => i.Id == id);
        }
    }
}
