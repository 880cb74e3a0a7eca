/*
 * Category list of DTP web items, using the shared base loading and filtering.
 */
using Xamarin.Forms;

namespace PridaRio
{
    public class DTPsViewModel : WebItemBaseViewModel
    {
        public DTPsViewModel()
        {
            Title = "Drug Therapy Protocols";
            Icon = "blog.png";
            ItemType = FRGItemDatabase.WebItemType.DTP;
        }
    }
}
