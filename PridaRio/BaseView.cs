/*
 * Base page class. Its title follows the binding context's Title, and ResetView is an overridable
 * method that does nothing here.
 */
using Xamarin.Forms;

namespace PridaRio
{
    public class BaseView : ContentPage
    {
        public BaseView()
        {
            this.SetBinding(TitleProperty, "Title");
		}

        public virtual void ResetView()
        {

        }
	}
}
