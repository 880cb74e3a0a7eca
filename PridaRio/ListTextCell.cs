/*
 * TextCell subtype with no added behaviour in this code.
 */
using Xamarin.Forms;

namespace PridaRio
{
    public class ListTextCell : TextCell
    {
        public ListTextCell()
        {

        }
    }
}
