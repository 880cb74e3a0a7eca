/*
 * Category list of Check web items, using the shared base loading and filtering.
 */
using Xamarin.Forms;

namespace PridaRio
{
    public class ChecksViewModel : WebItemBaseViewModel
    {
        public ChecksViewModel()
        {
            Title = "Checks";
            Icon = "Checks.png";
            ItemType = FRGItemDatabase.WebItemType.Check;
        }
    }
}
