/*
 * Category list of Infection Control web items, using the shared base loading and filtering.
 */
using Xamarin.Forms;

namespace PridaRio
{
    public class InfectionViewModel : WebItemBaseViewModel
    {
        public InfectionViewModel()
        {
            Title = "Infection Control";
            Icon = "Checks.png";
            ItemType = FRGItemDatabase.WebItemType.InfectionControl;
        }
    }
}
