// stand-in for Xamarin.Essentials: the phone's display and its browser
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
	public struct DisplayInfo
	{
		public DisplayInfo(double width, double height, double density)
		{
			Width = width; Height = height; Density = density;
		}

		public double Width { get; }
		public double Height { get; }
		public double Density { get; }
	}

	public static class DeviceDisplay
	{
		// a phone-sized display: pixels, density
		public static DisplayInfo MainDisplayInfo { get; } = new DisplayInfo(1080, 1920, 3);
	}

	public static class Launcher
	{
		// no browser here: prints the address it opens
		public static Task OpenAsync(string uri)
		{
			Console.WriteLine("Launcher.OpenAsync: " + uri);
			return Task.CompletedTask;
		}
	}
}
