/*
 * Category list of Manual Tasking web items, using the shared base loading and filtering.
 */
using Xamarin.Forms;

namespace PridaRio
{
    public class ManualTaskingViewModel : WebItemBaseViewModel
    {
        public ManualTaskingViewModel()
        {
            Title = "Manual Tasking";
            Icon = "manualtasking.png";
            ItemType = FRGItemDatabase.WebItemType.ManualTasking;
        }
    }
}
