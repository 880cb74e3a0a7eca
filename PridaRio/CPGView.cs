/*
 * List page for the CPGsViewModel feed. A refresh toolbar item and the first appearance both run
 * LoadItemsCommand. A busy indicator and the item list fill a grid, and tapping an item pushes an
 * HtmlView with that item's HTML.
 */
using Xamarin.Forms;

namespace PridaRio
{
    public class CPGView : BaseView
    {
        private CPGsViewModel ViewModel => BindingContext as CPGsViewModel;

		public CPGView()
		{
			BindingContext = new CPGsViewModel();
			// The view model must be assigned first, because the ViewModel property reads
			// BindingContext.
			ToolbarItems.Add(new ToolbarItem { Command = ViewModel.LoadItemsCommand, Icon = "refresh.png", Priority = 0, Text = "refresh" });

			Grid content = new Grid()
			{
				RowSpacing = 0,
				Padding = new Thickness(0, 0, 0, 8)
			};

			content.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			content.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			content.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

			ActivityIndicator ai = new ActivityIndicator
			{
				IsEnabled = true,
			};
			// Both bindings read IsBusy, so the spinner is shown and running only while the view
			// model reports it is busy.
			ai.SetBinding(ActivityIndicator.IsVisibleProperty, "IsBusy");
			ai.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");

			content.Children.Add(ai, 0, 0);

			var itemTemplate = new DataTemplate(typeof(ListTextCell));
			itemTemplate.SetBinding(TextCell.TextProperty, "Name");
			itemTemplate.SetBinding(TextCell.DetailProperty, "ItemType");

			var listView = new ListView
			{
				ItemsSource = ViewModel.FeedItems,
				ItemTemplate = itemTemplate
			};
			listView.ItemTapped += ((sender, args) =>
			{
				// The tapped row is read from SelectedItem. A non-WebItem row yields null and is
				// ignored.
				var blogpost = listView.SelectedItem as WebItem;
				if (blogpost == null)
					return;

				Navigation.PushAsync(new HtmlView(blogpost.Html, blogpost.Name));
				// Clearing the selection removes the row highlight after navigation.
				listView.SelectedItem = null;
			});

			content.Children.Add(listView, 0, 1);

			Content = content;

        }

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// This guard loads only when the list is still empty and the view model is idle and
			// can load more. Later visits therefore keep the existing items, and only the refresh
			// button reloads them.
			if (ViewModel == null || !ViewModel.CanLoadMore || ViewModel.IsBusy || ViewModel.FeedItems.Count > 0)
				return;
			ViewModel.LoadItemsCommand.Execute(null);

		}
    }
}
