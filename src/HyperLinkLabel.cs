using Xamarin.Essentials;
using Xamarin.Forms;

namespace fittoleranceansi
{
	// label that opens sHyperLink in the browser on a tap
	public class HyperLinkLabel : Label
	{
		public string sHyperLink;

		public HyperLinkLabel()
		{
			var tap = new TapGestureRecognizer();
			// Read at tap time, so sHyperLink may be set after construction.
			tap.Tapped += (s, e) => Launcher.OpenAsync(sHyperLink);
			GestureRecognizers.Add(tap);
		}
	}
}
