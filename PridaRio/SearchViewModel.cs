/*
 * Searches all web items of every type. The first run loads everything into AllItems; later runs
 * filter that cached set in memory, with no new query. Both commands go to the same method: the
 * load command passes an empty filter, the filter command passes the Filter text. Matches on Name
 * or Html, ignoring case, are sorted by name and assigned to FeedItems as a new list. Replacing
 * the list is what raises the change notification, since a plain List does not report changes
 * itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace PridaRio
{
    public class SearchViewModel : BaseViewModel
    {
        WebItem _selectedFeedItem;

        public SearchViewModel()
        {
            Title = "Search";
            Icon = "search.png";
        }

        /// <summary>
        /// May be null or blank, and then every item matches.
        /// </summary>
        public string Filter { get; set; }

        List<WebItem> feedItems = new List<WebItem>();

        public List<WebItem> FeedItems
        {
            get { return feedItems; }
            set
            {
                feedItems = value;
                OnPropertyChanged("FeedItems");
            }
        }

        System.Collections.ObjectModel.ObservableCollection<WebItem> _allItems = new System.Collections.ObjectModel.ObservableCollection<WebItem>();

        public System.Collections.ObjectModel.ObservableCollection<WebItem> AllItems
        {
            get { return _allItems; }
            set
            {
                _allItems = value;
                OnPropertyChanged("AllItems");
            }
        }

        public WebItem SelectedFeedItem
        {
            get { return _selectedFeedItem; }
            set
            {
                _selectedFeedItem = value;
                OnPropertyChanged("SelectedFeedItem");
            }
        }

        Command _loadItemsCommand;

        public Command LoadItemsCommand
        {
            get
            {
                return _loadItemsCommand ??
                (_loadItemsCommand = new Command(async () => await ExecuteLoadItemsCommand("")));
            }
        }

        Command _filterItemsCommand;

        public Command FilterItemsCommand
        {
            get
            {
                return _filterItemsCommand ??
                (_filterItemsCommand = new Command(async () => await ExecuteLoadItemsCommand(Filter)));
            }
        }

        async Task ExecuteLoadItemsCommand(string filter)
        {
            if (IsBusy)
                return;

            IsBusy = true;

            // Loads only while the cache is empty, so an earlier failed load is tried again on the
            // next call.
            if (AllItems.Count == 0)
            {
                try
                {
                    // Reads every web item, not one type, which is why results can mix categories.
                    var items = await App.Database.GetWebItems();
                    foreach (var item in items)
                    {
                        // Only &reg; is decoded here; &amp; stays as it is, unlike in the category
                        // lists.
                        item.Name = item.Name.Replace("&reg;", "®");
                        AllItems.Add(item);
                    }
                }
                catch (Exception ex)
                {
                    DependencyService.Get<IAnalytics>().SetException("ExecuteLoadItemsCommand - " + ex.Message, false);
                    var page = Application.Current.MainPage;
                    await page.DisplayAlert("Error", "Unable to load data.", "OK", "Cancel");
                }
            }

            if (!String.IsNullOrWhiteSpace(filter))
            {
                // Takes out items in the currently shown list that match neither Name nor Html,
                // comparing upper-cased text. Example: filter "asp" keeps "Aspirin".
                var itemsToRemove = FeedItems.Where(fi => !fi.Name.ToUpper().Contains(filter.ToUpper()) && !fi.Html.ToUpper().Contains(filter.ToUpper())).ToList();
                foreach (WebItem item in itemsToRemove)
                {
                    FeedItems.Remove(item);
                }
            }

            List<WebItem> matchingItems = new List<WebItem>();
            // A blank filter lets every item through. Otherwise Name or Html must contain the
            // filter, ignoring case. Distinct uses WebItem's default equality, and results are
            // sorted by Name.
            foreach (WebItem fi in AllItems.Where(item => { return string.IsNullOrWhiteSpace(filter) || item.Name.ToUpper().Contains(filter.ToUpper()) || item.Html.ToUpper().Contains(filter.ToUpper()); }).Distinct().OrderBy(item => item.Name))
            {
                matchingItems.Add(fi);
            }

            // Assigning a new list raises FeedItems change notification for the bound view.
            FeedItems = matchingItems;

            IsBusy = false;
        }

        /// <summary>
        /// Searches only the current filtered results; returns null if the id is absent.
        /// </summary>
        public WebItem GetFeedItem(int id)
        {
            return FeedItems.FirstOrDefault(i => i.Id == id);
        }


    }
}
