// the phone's stand-in: hosts App, sets the inputs as a user does, prints the tabs, paints the schematic, taps a link
// usage: SIZE TYPE CLASS [LINK], e.g. 2.5 LC LC5
using System;
using System.IO;
using System.Linq;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using fittoleranceansi;

// Set before App is created: the iOS test sets the platform only around construction, so the pages
// read it while they are built.
Device.RuntimePlatform = "Android";
var page = (TabbedPage)new App().MainPage;

var canvas = page.FindByName<SKCanvasView>("canvasview");
void Paint()
{
	// Snapshot paints again until the size request stays the same, and each call overwrites
	// schematic.png.
	using var image = canvas.Snapshot();
	using (var stream = File.Create("schematic.png"))
		image.Encode().SaveTo(stream);
	Console.WriteLine($"schematic.png: {image.Width} x {image.Height} pixels");
}
Paint();
// Hooked after the first paint, so each later InvalidateSurface, such as the one a new size
// causes, rewrites the picture.
canvas.SurfaceInvalidated += (s, e) => Paint();

// The fit type goes first because changing it refills the class list and selects its first item. A
// text that starts no item gives FindIndex -1, which leaves that picker empty.
foreach (var (sName, sText) in new[] { ("piFitType", args[1]), ("piFitDetail", args[2]) })
{
	var piPicker = page.FindByName<Picker>(sName);
	piPicker.SelectedIndex = piPicker.Items.ToList().FindIndex(s => s.StartsWith(sText));
}
// The size goes last, so its text change recalculates with both pickers already set.
page.FindByName<NumEntry>("enNomSize").Text = args[0];

foreach (ContentPage pa in page.Children)
{
	Console.WriteLine($"== {pa.Title}{(pa == page.CurrentPage ? " (open)" : "")}");
	Print(pa.Content);
}

if (args.Length > 3)
{
	var laLink = page.FindByName<HyperLinkLabel>(args[3]);
	// The first recognizer is the tap that HyperLinkLabel adds in its constructor.
	laLink.GestureRecognizers[0].SendTapped(laLink);
}

static void Print(View view)
{
	// Layouts recurse into their children; views of other types, such as the canvas, print
	// nothing.
	switch (view)
	{
		case ScrollView sv: Print(sv.Content); break;
		case StackLayout sl: foreach (var v in sl.Children) Print(v); break;
		case Label la: Console.WriteLine(la.Text); break;
		case Entry en: Console.WriteLine($"[{en.Text}]"); break;
		case Picker pi: Console.WriteLine($"[{(pi.SelectedIndex < 0 ? "" : pi.Items[pi.SelectedIndex])}]"); break;
		case Image im:
			using (var bitmap = SKBitmap.Decode(im.Source.Stream()))
				Console.WriteLine($"[picture {bitmap.Width} x {bitmap.Height} pixels]");
			break;
		case AdView ad: Console.WriteLine($"[ad {ad.iAdNo}]"); break;
	}
}
