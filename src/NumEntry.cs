using Xamarin.Forms;

namespace fittoleranceansi
{
	// entry for numbers; bInternalEvent marks a text change made by the code itself
	public class NumEntry : Entry
	{
		public bool bInternalEvent;
	}
}
