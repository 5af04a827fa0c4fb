/*
 * Computes ANSI preferred-limits fits for an inch nominal size and draws a deviation schematic of
 * the result. The constructor fills the pickers and loads four semicolon-separated tables from
 * embedded resources. Each change to the size entry or the fit pickers runs OnCalculate.
 * OnCalculate looks up the hole and shaft designations and the allowed size range, reads each
 * deviation from the tables, classifies the fit, and stores the numbers in the shared Re and Meta
 * structs. It then invalidates the canvas, whose paint handler first settles the view size and
 * then draws from Re, but only while bCalcOK is true.
 */
using System;
using System.IO;
using System.Globalization;
using System.Reflection;
using Xamarin.Essentials;
using Xamarin.Forms;
using SkiaSharp;
using SkiaSharp.Views.Forms;

namespace fittoleranceansi
{
	public partial class MainPage : TabbedPage
	{
		char cDecSym;

		/// <summary>
		/// Tables with a header row and a header column: column 0 holds ascending upper size bounds
		/// and row 0 holds tolerance designations. A cell may hold "NA".
		/// </summary>
		string[,] sTableHmaxval, sTableSmaxval, sTableSminval;
		/// <summary>
		/// Maps fit type number (column 0) and fit detail number (column 1) to hole designation,
		/// shaft designation and the minimum and maximum nominal size (columns 2 to 5).
		/// </summary>
		string[,] sTableStandard;

		/// <summary>
		/// True only when hole, shaft and fit were all computed; the paint handler uses it to
		/// choose between the schematic and the collapsed error strip.
		/// </summary>
		bool bCalcOK;
		/// <summary>
		/// Deviations kept in table units, where dividing by 1000 gives inches, plus the classified
		/// fit. As a struct field it is updated in place by the Calculate methods.
		/// </summary>
		Results Re;
		MetaStandard Meta;

		SKPaint paintGreenSt, paintBlueSt, paintBlackSt, paintCrimsonSt;
		SKPaint paintGreenFi, paintBlueFi, paintGreenHa, paintBlueHa, paintCrimsonHa;
		SKPaint paintText;

		/// <summary>
		/// Detail names per fit type, indexed by piFitType.SelectedIndex, so the order must match
		/// the sFitType list; the entry position plus one is the detail number searched in
		/// sTableStandard.
		/// </summary>
		string[][] sFitDetail = new string[5][];

		public MainPage()
		{
			InitializeComponent();

			AdViewNo1.iAdNo = 1;
			AdViewNo2.iAdNo = 2;
			AdViewNo3.iAdNo = 3;
			AdViewNo4.iAdNo = 4;
			AdViewNo5.iAdNo = 5;

			// The loop sets a 20-unit top padding and an icon on each of the first five tabs, so
			// it assumes the page has at least five children.
			if (Device.RuntimePlatform == Device.iOS)
			{
				Thickness padding = new Thickness(0, 20, 0, 0);
				string[] sImageFile = new[] { "icon_about_50@2x.png", "icon_calculator_50@2x.png", "icon_definitions_50@2x.png", "icon_supplements_50@2x.png", "icon_references_50@2x.png" };
				for (int i = 0; i < sImageFile.Length; i++) {
					this.Children[i].Padding = padding;
					this.Children[i].IconImageSource = sImageFile[i];
				}
			}
			CurrentPage = Children[1];   // at first page open, open calculator tab

			laAbout.Text = Properties.Resources.sAbout;
			imAbout.Source = ImageSource.FromResource("fittoleranceansi.Images.FitToleranceCalculator.jpg");
			laAboutHL1.Text = "Web-based calculator";
			laAboutHL1.sHyperLink = "http://www.fitcalc.example/FitTolerance/FitToleranceImperial.aspx";

			laDef.Text = Properties.Resources.sDefinitions;

			laSupHL1.Text = "Preferred tolerances and fits charts (ANSI)";
			laSupHL1.sHyperLink = "http://www.fitcalc.example/FitTolerance/PreferredLimitsFitsCylindricalPartsInchUnits.aspx";
			laSupHL2.Text = "Interference (press & shrink) fit calculator";
			laSupHL2.sHyperLink = "http://www.fitcalc.example/InterferenceFit/InterferenceFit.aspx";
			laSupHL3.Text = "Precision Measuring Tools For Shaft and Hole Measurements";
			laSupHL3.sHyperLink = "http://www.fitcalc.example/Guidelines/PrecisionMeasuringInstrumentsTools.aspx";

			enNomSize.Text = "5";

			string[] sFitType = new[] { "RC Running or sliding clearance fit", "LC Locational clearance fit", "LT Locational transition fit", "LN Locational interference fit", "FN Force or shrink fit" };
			sFitDetail[0] = new[] { "RC1 Close sliding fits", "RC2 Sliding fits", "RC3 Precision running fits", "RC4 Close running fits", "RC5 Medium running fits", "RC6 Medium running fits", "RC7 Free running fits", "RC8 Loose running fits", "RC9 Loose running fits" };
			sFitDetail[1] = new[] { "LC1", "LC2", "LC3", "LC4", "LC5", "LC6", "LC7", "LC8", "LC9", "LC10", "LC11" };
			sFitDetail[2] = new[] { "LT1", "LT2", "LT3", "LT4", "LT5", "LT6" };
			sFitDetail[3] = new[] { "LN1", "LN2", "LN3" };
			sFitDetail[4] = new[] { "FN1 Light drive fits", "FN2 Medium drive fits", "FN3 Heavy drive fits", "FN4 Force fits", "FN5 Force fits" };

			foreach (var item in sFitType)
				piFitType.Items.Add(item);
			piFitType.SelectedIndex = 0;

			foreach (var item in sFitDetail[0])
				piFitDetail.Items.Add(item);
			piFitDetail.SelectedIndex = 0;

			// Must run before the ParseCSV calls below, because ParseCSV swaps '.' for this
			// character as it reads each cell.
			cDecSym = Convert.ToChar(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);

			// read resource data
			Assembly assembly = typeof(MainPage).GetTypeInfo().Assembly;
			sTableHmaxval = ParseCSV(assembly, "table-h-maxval.csv");
			sTableSmaxval = ParseCSV(assembly, "table-s-maxval.csv");
			sTableSminval = ParseCSV(assembly, "table-s-minval.csv");
			sTableStandard = ParseCSV(assembly, "table-standard.csv");

			// init
			bCalcOK = false;
			paintGreenSt = new SKPaint()
			{
				Color = SKColors.DarkGreen,
				StrokeWidth = 4,
				Style = SKPaintStyle.Stroke,
			};
			paintBlueSt = new SKPaint()
			{
				Color = SKColors.DarkBlue,
				StrokeWidth = 4,
				Style = SKPaintStyle.Stroke,
			};
			paintBlackSt = new SKPaint()
			{
				Color = SKColors.Black,
				StrokeWidth = 2,
				Style = SKPaintStyle.Stroke,
			};
			paintCrimsonSt = new SKPaint()
			{
				Color = SKColors.Crimson,
				StrokeWidth = 4,
				Style = SKPaintStyle.Stroke,
			};
			paintCrimsonSt.PathEffect = SKPathEffect.CreateDash(new[] { 20.0f, 8, 8, 8 }, 0);

			paintGreenFi = new SKPaint()
			{
				Color = SKColors.DarkGreen,
				Style = SKPaintStyle.Fill,
			};
			paintBlueFi = new SKPaint()
			{
				Color = SKColors.DarkBlue,
				Style = SKPaintStyle.Fill,
			};
			paintGreenHa = new SKPaint()
			{
				Style = SKPaintStyle.Fill,
			};
			SKBitmap bitmapPattern = SKBitmap.Decode(new SKManagedStream(
				assembly.GetManifestResourceStream("fittoleranceansi.Images.tileGreen.png")));
			paintGreenHa.Shader = SKShader.CreateBitmap(bitmapPattern, SKShaderTileMode.Repeat, SKShaderTileMode.Repeat);

			paintBlueHa = new SKPaint()
			{
				Style = SKPaintStyle.Fill,
			};
			bitmapPattern = SKBitmap.Decode(new SKManagedStream(
				assembly.GetManifestResourceStream("fittoleranceansi.Images.tileBlue.png")));
			paintBlueHa.Shader = SKShader.CreateBitmap(bitmapPattern, SKShaderTileMode.Repeat, SKShaderTileMode.Repeat);

			paintCrimsonHa = new SKPaint()
			{
				Style = SKPaintStyle.Fill,
			};
			bitmapPattern = SKBitmap.Decode(new SKManagedStream(
				assembly.GetManifestResourceStream("fittoleranceansi.Images.tileCrimson.png")));
			paintCrimsonHa.Shader = SKShader.CreateBitmap(bitmapPattern, SKShaderTileMode.Repeat, SKShaderTileMode.Repeat);

			paintText = new SKPaint()
			{
				Color = SKColors.Black,
				Style = SKPaintStyle.Fill,
			};
			paintText.Typeface = SKTypeface.FromFamilyName("Arial");

			// event listener
			enNomSize.TextChanged += enNomSize_TextChanged;
			piFitType.SelectedIndexChanged += OnpiFitTypeChanged;
			piFitDetail.SelectedIndexChanged += OnCalculate;

			// First calculation uses the default size "5" with the first type and first detail.
			OnCalculate();
		}

		/// <summary>
		/// Splits on CRLF only, dropping empty lines, then on ';'. The column count comes from the
		/// first row, so a later row with fewer fields throws an index exception and extra fields
		/// are ignored.
		/// </summary>
		string[,] ParseCSV(Assembly assy, string sCsvFileName) {
			StreamReader sr = new StreamReader(
				assy.GetManifestResourceStream("fittoleranceansi.Tables." + sCsvFileName));
			string[] rows = sr.ReadToEnd().Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
			string[] cols;
			string[,] array;
			int sy, sx, iRow, iCol;

			sy = rows.Length;
			sx = rows[0].Split(';').Length;
			array = new string [sy, sx];
			for (iRow = 0; iRow < sy; iRow++) {
				cols = rows[iRow].Split(';');
				for (iCol = 0; iCol < sx; iCol++) {
					array[iRow, iCol] = cols[iCol].Replace('.', cDecSym);
				}
			}
			return array;
		}

		/// <summary>
		/// ReadDouble sets bInternalEvent before it rewrites the entry text, so that this handler
		/// skips the echo of that rewrite once instead of recalculating again.
		/// </summary>
		void enNomSize_TextChanged(object sender, TextChangedEventArgs e)
		{
			if (enNomSize.bInternalEvent)
			{
				enNomSize.bInternalEvent = false;
				return;
			}

			OnCalculate();
		}

		/// <summary>
		/// Refills the detail picker for the new type; setting SelectedIndex to 0 raises
		/// piFitDetail's SelectedIndexChanged, which is wired to OnCalculate, so no explicit
		/// recalculation is made here.
		/// </summary>
		void OnpiFitTypeChanged(object sender = null, EventArgs args = null)
		{
			piFitDetail.Items.Clear();
			foreach (var item in sFitDetail[piFitType.SelectedIndex])
				piFitDetail.Items.Add(item);
			piFitDetail.SelectedIndex = 0;
		}

		/// <summary>
		/// Labels are set to a single space rather than emptied, and every exit path invalidates
		/// the canvas so the drawing always follows bCalcOK.
		/// </summary>
		void OnCalculate(object sender = null, EventArgs args = null)
		{
			// clear results
			laMessage.Text = laHoleTol.Text = laHUD.Text = laHLD.Text = laMaxHS.Text = laMinHS.Text = laShaftTol.Text = laSUD.Text = laSLD.Text = laMaxSS.Text = laMinSS.Text = laFitType.Text = laExtremum1st.Text = laExtremum2nd.Text = " ";

			if (!GetMetaStandard())
			{
				laMessage.Text = "Input Parameters cannot be found at standard.";
				bCalcOK = false;
				canvasview.InvalidateSurface();
				return;
			}

			// Both are run even if the hole fails, so a shaft error message can overwrite the
			// hole's message in laMessage.
			var bHoleOK = CalculateHole();
			var bShaftOK = CalculateShaft();
			bCalcOK = bHoleOK && bShaftOK;

			if (bCalcOK)
				CalculateFit();
			canvasview.InvalidateSurface();
		}

		/// <summary>
		/// Scans from row 1 past the header for the first row of the selected type, then continues
		/// forward from there for the detail number. This relies on rows being grouped by type,
		/// e.g. type 2 detail 3 matches the third row after the first "2" row only if details are
		/// listed in order.
		/// </summary>
		bool GetMetaStandard()
		{
			int iRow, sy;
			string sFitTypeNo = (piFitType.SelectedIndex + 1).ToString();
			string sFitDetailNo = (piFitDetail.SelectedIndex + 1).ToString();

			sy = sTableStandard.GetLength(0);
			for (iRow = 1; iRow < sy; iRow++)
				if (sFitTypeNo == sTableStandard[iRow, 0])
					break;
			if (iRow == sy)
				return false;
			for (; iRow < sy; iRow++)
				if (sFitDetailNo == sTableStandard[iRow, 1])
					break;
			if (iRow == sy)
				return false;

			Meta.sHoleDesig = sTableStandard[iRow, 2];
			Meta.sShaftDesig = sTableStandard[iRow, 3];
			Meta.dSizeRangeMin = Convert.ToDouble(sTableStandard[iRow, 4]);
			Meta.dSizeRangeMax = Convert.ToDouble(sTableStandard[iRow, 5]);
			return true;
		}

		/// <summary>
		/// Only the upper hole deviation comes from a table; the lower deviation is fixed at 0.
		/// Out-of-range sizes and "NA" cells use NotSupportedException so they share one
		/// standard-based message, while lookup failures carry their own text.
		/// </summary>
		bool CalculateHole()
		{
			double dHT;  // deviation
			double dHLD;
			int iRow, iCol;
			double dNomSize;

			try {
				// Empty or unparsable text yields -1 from ReadDouble, and that value then goes
				// through the range checks like any other number.
				dNomSize = ReadDouble(enNomSize);
				if (dNomSize == 0)
					throw new ArgumentException("Nominal Size cannot be zero.");

				if (dNomSize < Meta.dSizeRangeMin)
					throw new NotSupportedException();
				if (dNomSize > Meta.dSizeRangeMax)
					throw new NotSupportedException();

				iRow = FindTableRow(dNomSize, sTableHmaxval);
				iCol = FindTableCol(Meta.sHoleDesig, sTableHmaxval);
				if (iRow == -1 || iCol == -1)
					throw new ArgumentException("Nominal Size is invalid.");

				string sValue = sTableHmaxval[iRow, iCol];
				if (sValue == "NA")
					throw new NotSupportedException();
				dHT = Convert.ToDouble(sValue);
				dHLD = 0;

				laHoleTol.Text = Meta.sHoleDesig; laHUD.Text = dHT.ToString(); laHLD.Text = dHLD.ToString();
				// Table deviations are thousandths of an inch: size 5 with upper deviation 1.6
				// gives a maximum hole of 5 + 1.6/1000 = 5.0016.
				laMaxHS.Text = (dNomSize + dHT / 1000).ToString(); laMinHS.Text = (dNomSize + dHLD / 1000).ToString();
			}
			catch (ArgumentException ex) {
				laMessage.Text = ex.Message;
				return false;
			}
			catch (NotSupportedException) {
				laMessage.Text = "Input Parameters are not applicable according to ANSI standard.";
				return false;
			}

			// Re is written only on success, so after a failure it keeps the values of an earlier
			// run, which is why drawing is gated by bCalcOK.
			Re.fNomSize = (float)dNomSize;
			Re.fHUD = (float)dHT;
			Re.fHLD = (float)dHLD;

			return true;
		}

		/// <summary>
		/// Same flow as CalculateHole, except that both shaft deviations are read: the upper one
		/// from the max table and the lower one from the min table. The two lookups may resolve to
		/// different rows or columns if the tables differ.
		/// </summary>
		bool CalculateShaft()
		{
			double dST;  // deviation
			double dSLD;
			int iRow, iCol;
			double dNomSize;

			try {
				dNomSize = ReadDouble(enNomSize);
				if (dNomSize == 0)
					throw new ArgumentException("Nominal Size cannot be zero.");

				if (dNomSize < Meta.dSizeRangeMin)
					throw new NotSupportedException();
				if (dNomSize > Meta.dSizeRangeMax)
					throw new NotSupportedException();

				iRow = FindTableRow(dNomSize, sTableSmaxval);
				iCol = FindTableCol(Meta.sShaftDesig, sTableSmaxval);
				if (iRow == -1 || iCol == -1)
					throw new ArgumentException("Nominal Size is invalid.");
				string sValue = sTableSmaxval[iRow, iCol];
				if (sValue == "NA")
					throw new NotSupportedException();
				dST = Convert.ToDouble(sValue);

				iRow = FindTableRow(dNomSize, sTableSminval);
				iCol = FindTableCol(Meta.sShaftDesig, sTableSminval);
				if (iRow == -1 || iCol == -1)
					throw new ArgumentException("Nominal Size is invalid.");
				sValue = sTableSminval[iRow, iCol];
				if (sValue == "NA")
					throw new NotSupportedException();
				dSLD = Convert.ToDouble(sValue);

				laShaftTol.Text = Meta.sShaftDesig; laSUD.Text = dST.ToString(); laSLD.Text = dSLD.ToString();
				laMaxSS.Text = (dNomSize + dST / 1000).ToString(); laMinSS.Text = (dNomSize + dSLD / 1000).ToString();
			}
			catch (ArgumentException ex) {
				laMessage.Text = ex.Message;
				return false;
			}
			catch (NotSupportedException) {
				laMessage.Text = "Input Parameters are not applicable according to ANSI standard.";
				return false;
			}

			Re.fNomSize = (float)dNomSize;
			Re.fSUD = (float)dST;
			Re.fSLD = (float)dSLD;

			return true;
		}

		/// <summary>
		/// Minimum clearance is smallest hole minus largest shaft, and maximum clearance is largest
		/// hole minus smallest shaft. The sum of their signs picks the case: hole 0 to +0.6 and
		/// shaft -0.3 to -0.65 give 0.3 and 1.25, signs 1+1 = 2, so clearance. Sums of 1 or -1 mean
		/// one extreme is exactly zero.
		/// </summary>
		void CalculateFit()
		{
			double dMinClearance = Re.fHLD - Re.fSUD;
			double dMaxClearance = Re.fHUD - Re.fSLD;

			switch (Math.Sign(dMinClearance) + Math.Sign(dMaxClearance))
			{
				case 1:
				case 2:
					laFitType.Text = "Clearance Fit";
					laExtremum1stTag.Text = "Maximum Clearance";
					laExtremum2ndTag.Text = "Minimum Clearance";
					laExtremum1st.Text = ((float)dMaxClearance).ToString();
					laExtremum2nd.Text = ((float)dMinClearance).ToString();
					Re.fUpperFitVal = (float)dMaxClearance;
					Re.fLowerFitVal = (float)dMinClearance;
					Re.iFitType = 1;
					break;
				// One extreme is positive and the other negative. For example, hole 0 to +0.4 and
				// shaft +0.25 to 0 give -0.25 and 0.4. The interference is stored as a magnitude
				// in fUpperFitVal and the clearance in fLowerFitVal.
				case 0:
					laFitType.Text = "Transition Fit";
					laExtremum1stTag.Text = "Maximum Interference";
					laExtremum2ndTag.Text = "Maximum Clearance";
					laExtremum1st.Text = ((float)Math.Abs(dMinClearance)).ToString();
					laExtremum2nd.Text = ((float)dMaxClearance).ToString();
					Re.fUpperFitVal = (float)Math.Abs(dMinClearance);
					Re.fLowerFitVal = (float)dMaxClearance;
					Re.iFitType = 2;
					break;
				case -1:
				case -2:
					laFitType.Text = "Interference Fit";
					laExtremum1stTag.Text = "Maximum Interference";
					laExtremum2ndTag.Text = "Minimum Interference";
					laExtremum1st.Text = ((float)Math.Abs(dMinClearance)).ToString();
					laExtremum2nd.Text = ((float)Math.Abs(dMaxClearance)).ToString();
					Re.fUpperFitVal = (float)Math.Abs(dMinClearance);
					Re.fLowerFitVal = (float)Math.Abs(dMaxClearance);
					Re.iFitType = 3;
					break;
			}
			laMessage.Text = " ";
		}

		/// <summary>
		/// Width is the display width in device-independent units capped at 550, and height is five
		/// sixths of it, e.g. 360 wide gives 360 by 300. When a size request must change, the
		/// handler returns without drawing, and drawing waits for a later paint at the new size.
		/// </summary>
		void OnPaintSchematic(object sender, SKPaintSurfaceEventArgs e)
		{
			DisplayInfo info = DeviceDisplay.MainDisplayInfo;
			double dCanvasViewRequestWidth = Math.Min(info.Width / info.Density, 550);
			double dCanvasViewRequestHeight = dCanvasViewRequestWidth/6*5;
			double dCanvasViewRequestMinHei = 11;

			if (!bCalcOK)
			{
				// On failure the canvas collapses to an 11-unit strip filled with the crimson
				// hatch and a black border.
				if (canvasview.HeightRequest != dCanvasViewRequestMinHei) {
					canvasview.WidthRequest = dCanvasViewRequestWidth;
					canvasview.HeightRequest = dCanvasViewRequestMinHei;
					// temporary bug fix; reevaluate size
					calcScroll.ForceLayout();
					return;
				}

				var rectMainInv = new SKRect(1, 1, e.Info.Width - 1, e.Info.Height - 1);
				e.Surface.Canvas.DrawRect(rectMainInv, paintCrimsonHa);
				e.Surface.Canvas.DrawRect(rectMainInv, paintBlackSt);
				return;
			}

			if (canvasview.HeightRequest != dCanvasViewRequestHeight)
			{
				canvasview.WidthRequest = dCanvasViewRequestWidth;
				canvasview.HeightRequest = dCanvasViewRequestHeight;
				// temporary bug fix; reevaluate size
				calcScroll.ForceLayout();
				return;
			}
			PaintSchematic(e);
		}

		/// <summary>
		/// Shared vertical scale: the zero line sits at half height and the largest absolute
		/// deviation maps to 40% of the height. Positive deviations move upward. With height 300
		/// and fmax 1.25, a shaft upper deviation of -0.3 gives 150 + 0.4*300*0.3/1.25 = 178.8 px.
		/// </summary>
		void PaintSchematic(SKPaintSurfaceEventArgs e)
		{
			float fmax, fTol, fHeight, fGAPsizeCurr, fGAP;
			SKRect rect;
			string sDimUnit = " inch";

			var canvas = e.Surface.Canvas;
			canvas.Clear(SKColors.LightGray);
			float fWid = e.Info.Width;
			float fHei = e.Info.Height;
			float fui = fWid/100;
			float fue = fHei/100;
			float fTxtHei = fWid * 0.03f;
			paintText.TextSize = fTxtHei;

			var rectMain = new SKRect(1, 1, fWid-1, fHei-1);
			canvas.DrawRect(rectMain, paintBlackSt);

			// fmax covers all four deviations, so the hole and shaft bars share one scale.
			fTol = Math.Max(Math.Abs(Re.fHUD), Math.Abs(Re.fHLD));
			fmax = Math.Max(Math.Max(Math.Abs(Re.fSUD), Math.Abs(Re.fSLD)), fTol);

			fGAP = fWid * 0.25f;
			fGAPsizeCurr = Math.Abs(Re.fSUD - Re.fSLD) * 0.4f * fHei / fmax;
			fHeight = 0.5f * fHei - 0.4f * fHei * Re.fSUD / fmax;
			// Hatched band from the upper to the lower shaft deviation, then a solid block from
			// there to the bottom edge that stands for the shaft body.
			rect = new SKRect(fui*17, fHeight, fui*17 + fGAP, fHeight + fGAPsizeCurr);  // SUD
			canvas.DrawRect(rect, paintGreenSt);  // SUD 
			canvas.DrawRect(rect, paintGreenHa);  // SUD
			rect = new SKRect(fui*17, fHeight + fGAPsizeCurr, fui*17 + fGAP, fHei);  // SLD
			canvas.DrawRect(rect, paintGreenSt);  // SLD
			canvas.DrawRect(rect, paintGreenFi);  // SLD

			paintText.Color = SKColors.Green;
			canvas.DrawText((Re.fNomSize + Re.fSUD / 1000).ToString() + sDimUnit, fui * 17, fHeight - 4, paintText);  // SUD val up to top
			paintText.Color = SKColors.White;
			canvas.DrawText((Re.fNomSize + Re.fSLD / 1000).ToString() + sDimUnit, fui * 17, fHeight + fGAPsizeCurr + fTxtHei, paintText);  // SLD val
			canvas.DrawText("SHAFT", fui*24, fue*95 + fTxtHei, paintText);

			
			fGAP = fWid * 0.25f;
			fGAPsizeCurr = Math.Abs(Re.fHUD - Re.fHLD) * 0.4f * fHei / fmax;
			fHeight = 0.5f * fHei - 0.4f * fHei * Re.fHUD / fmax;
			// Hatched hole band with a solid block from its top up to the canvas top, mirroring
			// the shaft: the hole material lies above its upper deviation.
			rect = new SKRect(fui*34, fHeight, fui*34 + fGAP, fHeight + fGAPsizeCurr);  // HUD
			canvas.DrawRect(rect, paintBlueSt);  // HUD
			canvas.DrawRect(rect, paintBlueHa);  // HUD
			rect = new SKRect(fui*34, 0, fui*34 + fGAP, fHeight);  // HUD to top
			canvas.DrawRect(rect, paintBlueSt);  // HUD to top
			canvas.DrawRect(rect, paintBlueFi);  // HUD to top

			paintText.Color = SKColors.Blue;
			canvas.DrawText((Re.fNomSize + Re.fHLD / 1000).ToString() + sDimUnit, fui * 43, fHeight + fGAPsizeCurr + fTxtHei, paintText);  // HLD val
			paintText.Color = SKColors.White;
			canvas.DrawText((Re.fNomSize + Re.fHUD / 1000).ToString() + sDimUnit, fui * 34, fHeight - fue*4 + fTxtHei, paintText);  // HUD val
			canvas.DrawText("HOLE", fui*41, fue*4, paintText);


			// The fit bar uses its own scale, based on the larger of the two fit values. For
			// clearance and interference both values share a sign, so its length is their
			// difference; for transition they lie on opposite sides of zero, so it is their sum.
			fGAP = fWid * 0.05f;
			fmax = Math.Max(Math.Abs(Re.fUpperFitVal), Math.Abs(Re.fLowerFitVal));
			if (Re.iFitType == 1 || Re.iFitType == 3)  // clearance fit, interference fit
				fGAPsizeCurr = Math.Abs(Re.fUpperFitVal - Re.fLowerFitVal) * 0.4f * fHei / fmax;
			else
				fGAPsizeCurr = Math.Abs(Re.fUpperFitVal + Re.fLowerFitVal) * 0.4f * fHei / fmax;
			// Clearance is drawn below the zero line, starting at the minimum clearance, while
			// interference and transition start at the upper value above zero.
			if (Re.iFitType == 1)
				fHeight = 0.5f * fHei + 0.4f * fHei * Re.fLowerFitVal / fmax;
			else
				fHeight = 0.5f * fHei - 0.4f * fHei * Re.fUpperFitVal / fmax;
			rect = new SKRect(fui*70, fHeight, fui*70 + fGAP, fHeight + fGAPsizeCurr);  // gap
			canvas.DrawRect(rect, paintCrimsonSt);  // gap
			canvas.DrawRect(rect, paintCrimsonHa);  // gap
			canvas.DrawLine(fui*70, fHeight + fGAPsizeCurr / 2, fui*80, fHeight + fGAPsizeCurr / 2, paintCrimsonSt);  // gap meashure pole

			paintText.Color = SKColors.Crimson;
			if (Re.iFitType == 1)
			{
				canvas.DrawText((Re.fLowerFitVal / 1000).ToString() + sDimUnit, fui * 76, fHeight - fue*3 + fTxtHei, paintText);  // min gap val
				canvas.DrawText((Re.fUpperFitVal / 1000).ToString() + sDimUnit, fui * 76, fHeight + fGAPsizeCurr - fue*2 + fTxtHei, paintText);  // max gap val
			}
			else
			{
				canvas.DrawText((Re.fUpperFitVal / 1000).ToString() + sDimUnit, fui * 76, fHeight - fue*3 + fTxtHei, paintText);  // min gap val
				canvas.DrawText((Re.fLowerFitVal / 1000).ToString() + sDimUnit, fui * 76, fHeight + fGAPsizeCurr - fue*2 + fTxtHei, paintText);  // max gap val
			}
			// The label at the measuring line is the mean of the two fit values converted to
			// inches (divided by 2000), or half their difference for a transition fit.
			if (Re.iFitType == 1 || Re.iFitType == 3)  // clearance fit, interference fit
				canvas.DrawText(((Re.fUpperFitVal + Re.fLowerFitVal) / 2000).ToString() + sDimUnit, fui * 81, fHeight + fGAPsizeCurr / 2 - fue*2 + fTxtHei, paintText);
			else
				canvas.DrawText((Math.Abs(Re.fUpperFitVal - Re.fLowerFitVal) / 2000).ToString() + sDimUnit, fui * 81, fHeight + fGAPsizeCurr / 2 - fue*2 + fTxtHei, paintText);

			canvas.DrawLine(fui*4, fHei*0.1f, fui*4, fHei*0.9f, paintBlackSt);
			paintText.Color = SKColors.Black;
			// Text size steps from T to 1.5T for "+", then 2T for "-", then back to T for the
			// rotated caption.
			paintText.TextSize = paintText.TextSize * 1.5f;
			canvas.DrawText("+", fui, fHei*0.1f + fTxtHei, paintText);
			paintText.TextSize = paintText.TextSize * (1/0.75f);
			canvas.DrawText("-", fui, fHei*0.87f + fTxtHei, paintText);
			paintText.TextSize = paintText.TextSize / 2;
			// Rotation is about the caption's own point so the text runs vertically along the
			// axis; ResetMatrix afterwards returns the canvas to identity for the next drawings.
			canvas.RotateDegrees(90, fui*2, fHei*0.5f);
			paintText.TextAlign = SKTextAlign.Center;
			paintText.Color = SKColors.Crimson;
			canvas.DrawText("Deviation ["+ sDimUnit + " ]", fui*2, fHei*0.49f + fTxtHei/2, paintText);
			paintText.TextAlign = SKTextAlign.Left;
			canvas.ResetMatrix();

			canvas.DrawLine(fui*4, fHei*0.5f, fui*14, fHei*0.5f, paintBlackSt);
			paintText.Color = SKColors.Magenta;
			canvas.DrawText("0 Line", fui*5, fHei*0.5f - fue*4 + fTxtHei, paintText);
			canvas.DrawLine(fui*8, fHei*0.9f, fui*8, fHei/2, paintBlueSt);
			canvas.DrawLine(fui*6.5f, fHei/2 + fue*3, fui*8, fHei/2, paintBlueSt);
			canvas.DrawLine(fui*9.5f, fHei/2 + fue*3, fui*8, fHei/2, paintBlueSt);
			canvas.RotateDegrees(90, fui*10, fue*75);
			paintText.TextAlign = SKTextAlign.Center;
			paintText.Color = SKColors.Brown;
			canvas.DrawText("Nominal Size: " + Re.fNomSize.ToString() + sDimUnit, fui*8, fue*75 + fTxtHei/2, paintText);
			paintText.TextAlign = SKTextAlign.Left;
			canvas.ResetMatrix();

			canvas.DrawLine(fui*64, fHei*0.5f, fui*67, fHei*0.5f, paintBlackSt);
			canvas.DrawLine(fui*63, fHei*0.1f, fui*65, fHei*0.1f, paintBlackSt);
			canvas.DrawLine(fui*63, fHei*0.9f, fui*65, fHei*0.9f, paintBlackSt);
			canvas.DrawLine(fui*64, fHei*0.1f, fui*64, fHei*0.9f, paintBlackSt);
			paintText.Color = SKColors.Black;
			canvas.DrawText("Interference", fui*64, fue*2 + fTxtHei, paintText);
			canvas.DrawText("Clearance", fui*64, fue*94 + fTxtHei, paintText);
		}

		/// <summary>
		/// Returns the first data row whose column-0 upper bound is at least dValue, e.g. bounds
		/// 0.12, 0.24, 0.40 with value 0.3 give row 3. Values above the last bound return
		/// iValueIfError; row 0 is the header and is never returned.
		/// </summary>
		int FindTableRow(double dValue, string[,] sTable, int iValueIfError = -1)
		{
			int iRow, sy;

			sy = sTable.GetLength(0);
			for (iRow = 1; iRow < sy; iRow++)
				if (dValue <= Convert.ToDouble(sTable[iRow, 0]))
					break;
			if (iRow == sy)
				return iValueIfError;
			return iRow;
		}

		/// <summary>
		/// Exact, case-sensitive match against the header row, starting at column 1 so the
		/// row-bound column is never matched.
		/// </summary>
		int FindTableCol(string sValue, string[,] sTable, int iValueIfError = -1)
		{
			int iCol, sx;

			sx = sTable.GetLength(1);
			for (iCol = 1; iCol < sx; iCol++)
				if (sValue == sTable[0, iCol])
					break;
			if (iCol == sx)
				return iValueIfError;
			return iCol;
		}

		/// <summary>
		/// Both '.' and ',' are mapped to the culture separator, so input with either is accepted.
		/// This also means a thousands separator is read as a decimal point.
		/// </summary>
		double ReadDouble(NumEntry enSource, double dValueIfError = -1)
		{
			double dValue = 0;

			string sParamText = enSource.Text;
			if (string.IsNullOrEmpty(sParamText))
				return dValueIfError;

			var sFixedText = sParamText.Replace('.', cDecSym).Replace(',', cDecSym);

			try {
				dValue = Convert.ToDouble(sFixedText);
			}
			catch (Exception) {
				return dValueIfError;
			}

			// replace text
			if (sParamText != sFixedText)
			{
				enSource.bInternalEvent = true;
				enSource.Text = sFixedText;
			}

			return dValue;
		}

		struct Results
		{
			/// <summary>
			/// Deviations and fit values are in table units (thousandths of an inch); fUpperFitVal
			/// and fLowerFitVal hold magnitudes whose meaning depends on iFitType, as set in
			/// CalculateFit.
			/// </summary>
			public float fNomSize, fHUD, fHLD, fSUD, fSLD, fLowerFitVal, fUpperFitVal;
			public int iFitType;  // 1: clearance fit, 2: transition fit, 3: interference fit
		}

		/// <summary>
		/// Filled by GetMetaStandard from one sTableStandard row; the designations select table
		/// columns and the range bounds the accepted nominal size, inclusive at both ends.
		/// </summary>
		struct MetaStandard
		{
			public string sHoleDesig, sShaftDesig;
			public double dSizeRangeMin, dSizeRangeMax;
		}
	}
}
