/*
 * Code-behind for the search page. It creates its own view model, loads items on first appearance
 * while none are loaded, filters by search text, and opens a detail page for a tapped item;
 * ResetView clears the filter.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PridaRio.Views
{
    [XamlCompilation (XamlCompilationOptions.Skip)]
    public partial class SearchView : BaseView
    {
        public SearchViewModel ViewModel => BindingContext as SearchViewModel;

        public SearchView()
        {
            InitializeComponent();

            BindingContext = new SearchViewModel();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Unlike the list pages, emptiness is judged by FeedItems; loading happens only when
            // more can load, nothing is loading and FeedItems is empty.
            if (ViewModel != null && ViewModel.CanLoadMore && !ViewModel.IsBusy && (ViewModel?.FeedItems?.Count ?? 0) <= 0)
                ViewModel.LoadItemsCommand.Execute(null);
        }

        void SearchBar_TextChanged(System.Object sender, TextChangedEventArgs e)
        {
            ViewModel.Filter = e.NewTextValue;
            ViewModel.FilterItemsCommand.Execute(null);
            if (!string.IsNullOrWhiteSpace(e.NewTextValue))
            {

                // Only non-blank text is logged as a page view; clearing the box still refilters.
                DependencyService.Get<IAnalytics>().SetPageView($"DTP Search - {e.NewTextValue}");
            }
        }

        /// <summary>
        /// Runs the base reset first, then sets an empty filter and reapplies it so unfiltered
        /// results show again.
        /// </summary>
        public override void ResetView()
        {
            base.ResetView();
            ViewModel.Filter = "";
            ViewModel.FilterItemsCommand.Execute(null);
        }

        void CollectionView_SelectionChanged(System.Object sender, SelectionChangedEventArgs e)
        {
            if (sender is CollectionView cv)
            {
                if (cv.SelectedItem == null)
                    return;

                var WebItem = e.CurrentSelection.FirstOrDefault() as WebItem;
                if (WebItem != null)
                    Navigation.PushAsync(new BlogDetailsView(WebItem));

                // Clearing re-raises this event with a null SelectedItem, caught by the check
                // above, and lets the same item be tapped again.
                cv.SelectedItem = null;
            }
        }
    }
}
