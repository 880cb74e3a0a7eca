/*
 * List cell that shows an item's Name in one label and decodes "&reg;" and "&amp;" before showing
 * it. The bindable Text property is bound to Name. Each change runs a callback that writes the
 * decoded string to the label through the plain Text property.
 */
using Xamarin.Forms;

namespace PridaRio
{
    public class UnevenRowsCell : ViewCell
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(
                "Text", typeof(string), typeof(UnevenRowsCell), null, propertyChanging: (bindable, oldValue, newValue) =>
                {
                    // Non-string values, including null, are ignored, so the label keeps its
                    // previous text.
                    if (newValue is string)
                    {
                        ((UnevenRowsCell)bindable).Text = (newValue as string).Replace("&reg;","®").Replace("&amp;", "&");
                    }
                }
            );

        private Label _label;

        public UnevenRowsCell()
        {
            _label = new Label
            {
                Text = "Label 1",
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // Binds to the Name of the cell's binding context, so the source items need a Name
            // property.
            SetBinding(UnevenRowsCell.TextProperty, new Binding("Name"));

            View = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(15, 10, 5, 10),
                Children = { _label }
            };
        }
        /// <summary>
        /// Reads and writes the label directly, not the bindable property value.
        /// </summary>
        public string Text
        {
            get { return _label.Text; }
            set { _label.Text = value; }
        }
    }
}
