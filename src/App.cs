/*
 * Creates MainPage, the tabbed root page, when the app starts.
 */
using Xamarin.Forms;

namespace fittoleranceansi
{
	public class App : Application
	{
		public App()
		{
			MainPage = new MainPage();
		}
	}
}
