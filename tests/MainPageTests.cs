/*
 * Drives the app the way a user does, through controls found by their x:Name, and then reads the
 * result labels as text. Each test works on its own page: Input sets the fit type, then the class,
 * then the size, and AssertResults compares labels against expected values in a fixed order. Texts
 * must match exactly, while numbers are parsed in the current culture and compared to 5 decimals.
 * The culture and platform tests change process-wide static settings, build a new page under them
 * and set them back.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xunit;

namespace fittoleranceansi.Tests
{
	// expected values: the published ANSI B4.1 limits (../shared/ansi-b4.1.tsv), thousandths of an inch
	public class MainPageTests
	{
		const string sNotApplicable = "Input Parameters are not applicable according to ANSI standard.";
		/// <summary>
		/// AssertResults reads label i for expected value i, so passing fewer values checks only
		/// the first ones; the de-DE test passes 10 and stops at laMinSS.
		/// </summary>
		static readonly string[] sResultNames = { "laHoleTol", "laHUD", "laHLD", "laMaxHS", "laMinHS", "laShaftTol", "laSUD", "laSLD", "laMaxSS", "laMinSS", "laFitType", "laExtremum1stTag", "laExtremum1st", "laExtremum2ndTag", "laExtremum2nd" };

		/// <summary>
		/// xUnit creates a new class instance for each test, so each test starts from a newly built
		/// page.
		/// </summary>
		TabbedPage page = (TabbedPage)new App().MainPage;

		string Text(string sName) => page.FindByName<Label>(sName).Text;

		// picks fit type and class, then types the size, as a user does
		void Input(string sSize, int iType, int iClass)
		{
			// The type comes before the class because a type change refills the class list and
			// selects index 0, which would overwrite a class picked earlier.
			page.FindByName<Picker>("piFitType").SelectedIndex = iType;
			page.FindByName<Picker>("piFitDetail").SelectedIndex = iClass;
			page.FindByName<NumEntry>("enNomSize").Text = sSize;
		}

		// the result labels in order; numbers within 1e-5
		void AssertResults(params object[] expected)
		{
			for (int i = 0; i < expected.Length; i++)
			{
				if (expected[i] is string sValue)
					Assert.Equal(sValue, Text(sResultNames[i]));
				else
					Assert.Equal(Convert.ToDouble(expected[i]), double.Parse(Text(sResultNames[i])), 5);
			}
		}

		[Fact]
		public void StartOpensCalculatorWithFirstResult()
		{
			Assert.Equal(new[] { "About", "Calculator", "Definitions", "Supplements", "References" }, page.Children.Select(p => p.Title));
			Assert.Same(page.Children[1], page.CurrentPage);
			Assert.Equal("5", page.FindByName<NumEntry>("enNomSize").Text);
			AssertResults("H5", 0.7, 0, 5.0007, 5, "g4", -0.6, -1.1, 4.9994, 4.9989, "Clearance Fit", "Maximum Clearance", 1.8, "Minimum Clearance", 0.6);
			// Each of the five placeholders AdViewNo1 to AdViewNo5 carries its own number.
			Assert.Equal(new[] { 1, 2, 3, 4, 5 }, Enumerable.Range(1, 5).Select(i => page.FindByName<AdView>("AdViewNo" + i).iAdNo));
		}

		[Fact]
		public void CalculatesClearanceTransitionAndInterferenceFits()
		{
			Input("2.5", 1, 4);  // LC5
			AssertResults("H7", 1.2, 0, 2.5012, 2.5, "g6", -0.4, -1.1, 2.4996, 2.4989, "Clearance Fit", "Maximum Clearance", 2.3, "Minimum Clearance", 0.4);
			Input("0.5", 2, 2);  // LT3
			AssertResults("H7", 0.7, 0, 0.5007, 0.5, "k6", 0.5, 0.1, 0.5005, 0.5001, "Transition Fit", "Maximum Interference", 0.5, "Maximum Clearance", 0.6);
			Input("1", 4, 1);  // FN2
			AssertResults("H7", 0.8, 0, 1.0008, 1, "s6", 1.9, 1.4, 1.0019, 1.0014, "Interference Fit", "Maximum Interference", 1.9, "Minimum Interference", 0.6);
			// A single space, not an empty string, means there is no message.
			Assert.Equal(" ", Text("laMessage"));
		}

		[Fact]
		public void FitTypeChangeRefillsClassesAndRecalculates()
		{
			page.FindByName<Picker>("piFitType").SelectedIndex = 4;
			var piFitDetail = page.FindByName<Picker>("piFitDetail");
			Assert.Equal(new[] { "FN1 Light drive fits", "FN2 Medium drive fits", "FN3 Heavy drive fits", "FN4 Force fits", "FN5 Force fits" }, piFitDetail.Items);
			Assert.Equal(0, piFitDetail.SelectedIndex);
			// The size stays at its starting value 5, so this is FN1 at 5 inches.
			AssertResults("H6", 1, 0, 5.001, 5, "FN1", 2.9, 2.2, 5.0029, 5.0022, "Interference Fit", "Maximum Interference", 2.9, "Minimum Interference", 1.2);
		}

		[Fact]
		public void DecimalPointIsRewrittenToCultureSeparator()
		{
			var culture = CultureInfo.CurrentCulture;
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			// The page is built again so that it is created under de-DE.
			page = (TabbedPage)new App().MainPage;
			page.FindByName<NumEntry>("enNomSize").Text = "2.5";
			// The decimal point typed by the user is replaced with the culture's comma inside the
			// entry itself.
			Assert.Equal("2,5", page.FindByName<NumEntry>("enNomSize").Text);
			AssertResults("H5", 0.5, 0, 2.5005, 2.5, "g4", -0.4, -0.7, 2.4996, 2.4993);
			Assert.Equal("2,5005", Text("laMaxHS"));
			CultureInfo.CurrentCulture = culture;
		}

		[Fact]
		public void SchematicPaintsZonesOrThinBar()
		{
			var canvas = page.FindByName<SKCanvasView>("canvasview");
			int iInvalidated = 0;
			canvas.SurfaceInvalidated += (s, e) => iInvalidated++;
			page.FindByName<NumEntry>("enNomSize").Text = "2.5";
			// Typing a new size invalidates the canvas exactly once.
			Assert.Equal(1, iInvalidated);
			// display 1080 pixels wide at density 3: 360 x 300
			using (var bitmap = SKBitmap.FromImage(canvas.Snapshot()))
			{
				// A size request of 360 x 300 at density 3 gives 1080 x 900 pixels.
				Assert.Equal((1080, 900), (bitmap.Width, bitmap.Height));
				Assert.Contains(SKColors.DarkGreen, bitmap.Pixels);
				Assert.Contains(SKColors.DarkBlue, bitmap.Pixels);
			}
			page.FindByName<NumEntry>("enNomSize").Text = "0";
			// With size 0 the canvas shrinks to a thin bar, 33 pixels or 11 units at density 3.
			using (var image = canvas.Snapshot())
				Assert.Equal((1080, 33), (image.Width, image.Height));
		}

		[Fact]
		public void InfoTabsShowTextsPictureAndOpenLinks()
		{
			Assert.Contains("ANSI B4.1", Text("laAbout"));
			Assert.Contains("Transition fit", Text("laDef"));
			using (var bitmap = SKBitmap.Decode(page.FindByName<Image>("imAbout").Source.Stream()))
				Assert.True(bitmap.Width > 0);

			var stdout = Console.Out;
			var output = new StringWriter();
			// The stub Launcher prints the address it opens, so the captured console output shows
			// what the tap opened.
			Console.SetOut(output);
			var laLink = page.FindByName<HyperLinkLabel>("laSupHL3");
			laLink.GestureRecognizers[0].SendTapped(laLink);
			Console.SetOut(stdout);
			Assert.Contains("http://www.fitcalc.example/Guidelines/PrecisionMeasuringInstrumentsTools.aspx", output.ToString());
		}

		[Fact]
		public void IosGetsTopPaddingAndTabIcons()
		{
			Device.RuntimePlatform = Device.iOS;
			page = (TabbedPage)new App().MainPage;
			// Reset right after building, because RuntimePlatform is static and other tests read
			// it; the page keeps its iOS setup.
			Device.RuntimePlatform = null;
			Assert.All(page.Children, p => Assert.Equal(20, p.Padding.Top));
			Assert.Equal("icon_calculator_50@2x.png", page.Children[1].IconImageSource.File);
		}

		[Theory]
		[InlineData("0", 0, 0, "Nominal Size cannot be zero.")]
		[InlineData("", 0, 0, sNotApplicable)]
		[InlineData("1,2,3", 0, 0, sNotApplicable)]  // unreadable
		[InlineData("19.7", 0, 0, sNotApplicable)]  // above 19.69
		[InlineData("0.9", 4, 2, sNotApplicable)]  // FN3 starts over 0.95
		[InlineData("0.24", 2, 2, sNotApplicable)]  // LT3 has no limits up to 0.24
		[InlineData("5", 0, -1, "Input Parameters cannot be found at standard.")]  // no class picked
		public void MessagesForSizesAndClassesOutsideTheStandard(string sSize, int iType, int iClass, string sMessage)
		{
			Input(sSize, iType, iClass);
			Assert.Equal(sMessage, Text("laMessage"));
			// Whenever a message is shown, the fit type label is blanked to a single space.
			Assert.Equal(" ", Text("laFitType"));
		}

		/// <summary>
		/// A size equal to a range's upper end stays in that range: 0.24 still uses the row over
		/// 0.12 to 0.24, while 0.241 moves to the next one.
		/// </summary>
		[Theory]
		[InlineData("0.24", 0, 0, 0.2, -0.15, -0.3)]  // RC1 over 0.12 to 0.24
		[InlineData("0.241", 0, 0, 0.25, -0.2, -0.35)]  // RC1 over 0.24 to 0.4
		[InlineData("0.56", 4, 0, 0.4, 0.8, 0.5)]  // FN1 over 0.4 to 0.56
		[InlineData("0.561", 4, 0, 0.4, 0.9, 0.6)]  // FN1 over 0.56 to 0.71
		public void SizeOnRangeEndUsesThatRange(string sSize, int iType, int iClass, double dHUD, double dSUD, double dSLD)
		{
			Input(sSize, iType, iClass);
			// These values are compared as exact doubles, with no tolerance.
			Assert.Equal(new[] { dHUD, dSUD, dSLD }, new[] { "laHUD", "laSUD", "laSLD" }.Select(s => double.Parse(Text(s))));
		}
	}
}
