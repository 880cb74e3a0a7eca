/*
 * Page whose layout comes from XAML. ViewModel is the binding context as an UpdateViewModel, or
 * null otherwise.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PridaRio
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class UpdateView3 : BaseView
	{
		public UpdateViewModel ViewModel => BindingContext as UpdateViewModel;

		public UpdateView3()
		{
			InitializeComponent();
		}
	}
}
