using System.Collections.Generic;
using Xamarin.Forms;
using PridaRio.Helpers;
using Color = PridaRio.Helpers.Color;

namespace PridaRio
{
    /// <summary>
    /// Root page with a side menu; each menu section keeps its own navigation page, which is
    /// reused.
    /// </summary>
    public class HomeView : MasterDetailPage
    {
        readonly HomeMasterView master;
		readonly Dictionary<MenuType, NavigationPage> pages;

        HomeViewModel ViewModel => BindingContext as HomeViewModel;

        public HomeView()
        {
			DependencyService.Get<IStartUp>().Startup();
			pages = new Dictionary<MenuType, NavigationPage>();
			BindingContext = new HomeViewModel();
            Master = master = new HomeMasterView(ViewModel);
            MasterBehavior = MasterBehavior.Popover;
            var m = new NavigationPage(master.PageSelection) { BarBackgroundColor = Color.LightGray.ToFormsColor() };
            Detail = m;
			// The first detail page is registered as the DTP section so it is reused rather than
			// created again.
			pages.Add(MenuType.DTPs, m);
			m.Icon = null;
			master.PageSelectionChanged = (menuType) =>
            {
                NavigationPage m2;
                if (pages.ContainsKey(menuType))
                {
                    m2 = pages[menuType];
                    // On a repeat visit, a detail page left open on top is popped so the section
                    // reopens at its list.
                    if (m2.CurrentPage is BlogDetailsView) m2.PopAsync();
                    ((BaseView)master.PageSelection).ResetView();
                    IsGestureEnabled = true;
                }
                else
                {
                    // First visit to a section builds and caches its navigation page, and the
                    // swipe gesture is turned off.
                    m2 = new NavigationPage(master.PageSelection) { BarBackgroundColor = Color.LightGray.ToFormsColor() };
                    pages.Add(menuType, m2);
                    IsGestureEnabled = false;
                }
                Detail = m2;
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
				// On phones the menu opens after a 100 ms delay; returning false runs the timer
				// only once.
				Device.StartTimer(System.TimeSpan.FromMilliseconds(100),
					() =>
					{
						IsPresented = true;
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
