/*
 * Base view model for the single-category lists. Subclasses set ItemType in their constructor,
 * before any command runs. The first load reads that type's items into AllItems and decodes
 * entities in their names. Each later run filters the cache by Name alone, ignoring case, into a
 * new WebItems list. ClearAllItems empties both lists so the next command queries again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using static PridaRio.FRGItemDatabase;

namespace PridaRio
{
    public class WebItemBaseViewModel : BaseViewModel
    {
        public string Filter { get; set; }

        /// <summary>
        /// Decides which category is queried; it must be set before the first load.
        /// </summary>
        public FRGItemDatabase.WebItemType ItemType;

        /// <summary>
        /// Stays null until the first load finishes.
        /// </summary>
        List<WebItem> _webItems;

        public List<WebItem> WebItems
        {
            get { return _webItems; }
            set
            {
                _webItems = value;
                OnPropertyChanged("WebItems");
            }
        }

        /// <summary>
        /// After this, AllItems is empty, so the next command reloads from the database.
        /// </summary>
        public void ClearAllItems()
        {
            _allItems?.Clear();
            _webItems?.Clear();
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

        WebItem _selectedWebItem;

        public WebItem SelectedWebItem
        {
            get { return _selectedWebItem; }
            set
            {
                _selectedWebItem = value;
                OnPropertyChanged("SelectedWebItem");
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

            // Queries only while the cache is empty, so a failed load is retried on the next call.
            if (AllItems.Count == 0)
            {
                try
                {
                    var items = await App.Database.GetWebItemsByType(ItemType, "");
                    foreach (var item in items)
                    {
                        // &amp; is decoded before &reg;, so "&amp;reg;" becomes "&reg;" and then
                        // "®".
                        item.Name = item.Name.Replace("&amp;", "&").Replace("&reg;", "®");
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

            // Unlike search, this matches Name only. A blank or null filter keeps every item, and
            // the original database order is kept.
            WebItems = AllItems.Where(item => { return string.IsNullOrWhiteSpace(filter) || item.Name.ToUpper().Contains(filter.ToUpper()); }).ToList();
            IsBusy = false;
        }

        /// <summary>
        /// Reads WebItems, so it needs a finished load; returns null if no item has that id.
        /// </summary>
        public WebItem GetWebItem(int id)
        {
            return WebItems.FirstOrDefault(i => i.Id == id);
        }
    }
}
