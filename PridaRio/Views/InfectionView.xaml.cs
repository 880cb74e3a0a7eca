/*
 * Code-behind for a page that creates its own view model, loads web items the first time it is
 * shown, and filters them as the search text changes. It also opens a detail page for a tapped
 * item.
 */
using System;
using System.Linq;

using Xamarin.Forms;

namespace PridaRio.Views
{
    public partial class InfectionView : BaseView
    {
        public InfectionViewModel ViewModel => BindingContext as InfectionViewModel;

        public InfectionView()
        {
            InitializeComponent();
            BindingContext = new InfectionViewModel();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The load is skipped while one is running, when no more items can load, or when items
            // already exist, so returning to the page does not reload. A null WebItems list makes
            // the count test false and does not block loading.
            if (ViewModel == null || !ViewModel.CanLoadMore || ViewModel.IsBusy || ViewModel?.WebItems?.Count > 0)
                return;

            ViewModel.LoadItemsCommand.Execute(null);
        }

        private void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            ViewModel.Filter = e.NewTextValue;
            ViewModel.FilterItemsCommand.Execute(null);
            // Only non-blank text is logged, once for every text change.
            if (!string.IsNullOrWhiteSpace(e.NewTextValue))
            {
                DependencyService.Get<IAnalytics>().SetPageView("Infection Search - " + e.NewTextValue);
            }
        }

        public override void ResetView() 
        {
            base.ResetView();
            // The filter is cleared and filtering runs again with empty text.
            ViewModel.Filter = "";
            ViewModel.FilterItemsCommand.Execute(null);
        }

        void CollectionView_SelectionChanged(System.Object sender, SelectionChangedEventArgs e)
        {
            var cv = sender as CollectionView;
            if (cv != null)
            {
                // Clearing the selection below raises this event again, and this check ends that
                // second call.
                if (cv.SelectedItem == null)
                    return;

                var selectedItem = e.CurrentSelection.FirstOrDefault() as WebItem;
                if (selectedItem != null)
                {
                    Navigation.PushAsync(new BlogDetailsView(selectedItem));
                }
                // Clearing the selection lets the same item be tapped again later.
                cv.SelectedItem = null;
            }
        }
    }
}
