using Xamarin.Forms;

namespace fittoleranceansi
{
	// marks where ad banner iAdNo goes; the ad network is not part of this project
	public class AdView : View
	{
		/// <summary>
		/// The tests expect banners numbered 1 to 5 on AdViewNo1 to AdViewNo5.
		/// </summary>
		public int iAdNo;
	}
}
