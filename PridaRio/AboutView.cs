/*
 * Builds a fixed About page: a logo, a centred block of disclaimer text, and a centred row that
 * pairs a "built by" label with a second logo. All elements sit in one vertical stack inside a
 * ScrollView, so the long text can still be reached on short screens.
 */
using Xamarin.Forms;

namespace PridaRio
{
    public class AboutView : BaseView
    {
        public AboutView()
        {
            // Outer stack that holds every element in display order. Its bottom padding is larger
            // than its top padding (15 against 10), which leaves some space after the last row.
            StackLayout sl = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(15, 10, 15, 15), 
				Spacing = 10
            };

			// AspectFit with a fixed height of 120 scales the logo to fit without cropping it or
			// changing its proportions.
			Image imgLogo = new Image
            {
                Source = ImageSource.FromFile("Logo.png"),
                Aspect = Aspect.AspectFit,
                HeightRequest = 120
            };

            sl.Children.Add(imgLogo);

            // WordWrap wraps the long text to the page width, and the embedded blank lines split
            // it into paragraphs.
            sl.Children.Add(new Label
            {
                Text = "The VALVITO Field Reference Guide is an abridged version of the VALVITO Clinical Practice Manual, and includes VALVITO Drug Therapy Protocols, Clinical Practice Guidelines and charts.\n\nThe VALVITO Field Reference Guide (application for both phones and tablets) are expressly intended for use by VALVITO paramedics when performing duties and delivering ambulance services for, and on behalf of, the VALVITO.\n\nUnder no circumstances will the VALVITO, its employees or agents, be liable for any loss, injury, claim liability or damages of any kind resulting from the unathorised use of, or reliance upon the Field Reference Guide or its contents.\n\nA fully referenced version of this document can be accessed via the VALVITO portal intranet and the VALVITO public website.\n",
                LineBreakMode = LineBreakMode.WordWrap,
				HorizontalTextAlignment = TextAlignment.Center,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
			});

            StackLayout buildBy = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(5, 5, 5, 5),
                HorizontalOptions = new LayoutOptions(LayoutAlignment.Center,true),
                Spacing = 10
            };
            sl.Children.Add(buildBy);
            // The label and the image are both centred vertically, so the text lines up with the
            // middle of the 35-high logo.
            buildBy.Children.Add(new Label
            {
                Text = "built by",
				VerticalOptions = new LayoutOptions(LayoutAlignment.Center,true),
				HorizontalTextAlignment = TextAlignment.Center,
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
			});
            buildBy.Children.Add(new Image
            {
                Source = ImageSource.FromFile("galdaro_logo.png"),
                Aspect = Aspect.AspectFit,
                VerticalOptions = new LayoutOptions(LayoutAlignment.Center, true),
                HeightRequest = 35
            });

            // Only the ScrollView becomes the page content. Without it, the stack would be cut off
            // whenever it is taller than the screen.
            ScrollView scrollView = new ScrollView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = sl
            };
            Content = scrollView;
        }
    }
}
