/*
 * Image cell whose text is drawn in one fixed dark blue.
 */
using Xamarin.Forms;
using Color = Xamarin.Forms.Color;

namespace PridaRio
{
    public class ListImageCell : ImageCell
    {
        public ListImageCell()
        {
            TextColor = Color.FromHex("002a5c");
        }
    }
}
