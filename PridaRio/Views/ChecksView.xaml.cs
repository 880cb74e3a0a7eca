/*
 * Code-behind for the checks list page. It creates its own view model, loads items the first time
 * it appears with none loaded, sends search text to the view model's filter command, and opens a
 * detail page for a tapped item.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PridaRio.Views
{
    [XamlCompilation (XamlCompilationOptions.Skip)]
    public partial class ChecksView : BaseView
    {
        /// <summary>
        /// Null if BindingContext is not a ChecksViewModel; OnAppearing checks for that.
        /// </summary>
        public ChecksViewModel ViewModel => BindingContext as ChecksViewModel;

        public ChecksView()
        {
            InitializeComponent();

            BindingContext = new ChecksViewModel();
        }

        void SearchBar_TextChanged(System.Object sender, TextChangedEventArgs e)
        {
            ViewModel.Filter = e.NewTextValue;
            ViewModel.FilterItemsCommand.Execute(null);
            if (!string.IsNullOrWhiteSpace(e.NewTextValue))
            {

                // Only non-blank text is logged; clearing the box still refilters.
                DependencyService.Get<IAnalytics>().SetPageView($"Checks Search - {e.NewTextValue}");
            }
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Loads only when more can be loaded, no load is running and no items are held, so
            // returning to the cached page does not reload.
            if (ViewModel != null && ViewModel.CanLoadMore && !ViewModel.IsBusy && (ViewModel?.WebItems?.Count ?? 0) <= 0)
                ViewModel.LoadItemsCommand.Execute(null);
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
