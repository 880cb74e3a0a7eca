/*
 * Builds the app shell as a master-detail page. Each menu section gets one NavigationPage, which
 * is cached in pages and reused on later selections, and the DTPs section is seeded with the
 * initial selection. On iOS the detail fades while the menu is open, and the menu opens at
 * startup, after a short delay on phones.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using PridaRio.Helpers;
using Color = PridaRio.Helpers.Color;

namespace PridaRio
{
    public class HomeView : MasterDetailPage
    {
        readonly HomeMasterView master;
		readonly Dictionary<MenuType, NavigationPage> pages;

        HomeViewModel ViewModel => BindingContext as HomeViewModel;

        public HomeView()
        {
			// Platform startup runs before the view model and the menu are created.
			DependencyService.Get<IStartUp>().Startup();
			pages = new Dictionary<MenuType, NavigationPage>();
			BindingContext = new HomeViewModel();
            Master = master = new HomeMasterView(ViewModel);
            MasterBehavior = MasterBehavior.Popover;
            var navigationPage = new NavigationPage(master.PageSelection) { BarBackgroundColor = Color.LightGray.ToFormsColor() };
            Detail = navigationPage;
			pages.Add(MenuType.DTPs, navigationPage);
			navigationPage.Icon = null;
			master.PageSelectionChanged = (menuType) =>
            {
                NavigationPage sectionPage;
                if (pages.ContainsKey(menuType))
                {
                    sectionPage = pages[menuType];
                    // A section being reselected drops back off a BlogDetailsView on top and calls
                    // ResetView. The cast throws if PageSelection is not a BaseView.
                    if (sectionPage.CurrentPage is BlogDetailsView) sectionPage.PopAsync();
                    ((BaseView)master.PageSelection).ResetView();
                    IsGestureEnabled = true;
                }
                else
                {
                    sectionPage = new NavigationPage(master.PageSelection) { BarBackgroundColor = Color.LightGray.ToFormsColor() };
                    pages.Add(menuType, sectionPage);
                    // The swipe gesture is enabled only when a section is revisited and disabled
                    // when one is first created.
                    IsGestureEnabled = false;
                }
                Detail = sectionPage;
                Detail.Title = master.PageSelection.Title;
                IsPresented = false;
            };

			if (Device.RuntimePlatform == Device.iOS)
			{
				IsPresentedChanged += (object sender, System.EventArgs e) =>
				{
					((NavigationPage)Detail).CurrentPage.FadeTo(IsPresented ? 0.1 : 1, 250);
				};
			}

			if (Device.Idiom == TargetIdiom.Phone)
			{
				Device.StartTimer(System.TimeSpan.FromMilliseconds(100),
					() =>
					{
						IsPresented = true;
						// Returning false stops the timer, so the menu opens only once, 100 ms
						// after construction.
						return false;
					});
			}
			else
				IsPresented = true;

            Icon = "ic_drawer";
        }

		public void HideMenu()
		{
			if (IsPresented) IsPresented = false;
		}
    }
}
