namespace PridaRio.Helpers
{
    /// <summary>
    /// The app's own named colours, turned into Forms colours where a page needs one.
    /// </summary>
    public class Color
    {
        public static readonly Color LightGray = new Color("D3D3D3");

        readonly string hex;

        Color(string hex)
        {
            this.hex = hex;
        }

        public Xamarin.Forms.Color ToFormsColor()
        {
            return Xamarin.Forms.Color.FromHex(hex);
        }
    }
}
