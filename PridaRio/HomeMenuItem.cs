/*
 * Menu entry for the home screen: an icon, a menu type and a background colour.
 */
using Xamarin.Forms;

namespace PridaRio
{
    public class HomeMenuItem : BaseModel
    {
        public HomeMenuItem()
        {
            // Defaults are About and white; object initializers set after construction replace
            // them.
            MenuType = PridaRio.MenuType.About;
            Background = Color.White;
        }

        public string Icon { get; set; }
        public MenuType MenuType { get; set; }
        public Color Background { get; set; }
    }
}
