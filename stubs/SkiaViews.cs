// stand-in for SkiaSharp.Views.Forms: the canvas view and the phone's renderer, painting with real SkiaSharp
using System;
using SkiaSharp;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
	public class SKPaintSurfaceEventArgs : EventArgs
	{
		public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info)
		{
			Surface = surface; Info = info;
		}

		public SKSurface Surface { get; }
		public SKImageInfo Info { get; }
	}

	public class SKCanvasView : View
	{
		public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;
		// the host repaints on this
		public event EventHandler SurfaceInvalidated;

		/// <summary>
		/// Only raises SurfaceInvalidated. The real view schedules a repaint instead.
		/// </summary>
		public void InvalidateSurface() => SurfaceInvalidated?.Invoke(this, EventArgs.Empty);

		// paints as the phone does: over a surface of the requested size in pixels, again when the paint changed the request
		public SKImage Snapshot()
		{
			while (true)
			{
				double dWid = WidthRequest, dHei = HeightRequest, dDensity = DeviceDisplay.MainDisplayInfo.Density;
				var info = new SKImageInfo(Math.Max(1, (int)(dWid * dDensity)), Math.Max(1, (int)(dHei * dDensity)));
				using (var surface = SKSurface.Create(info))
				{
					PaintSurface?.Invoke(this, new SKPaintSurfaceEventArgs(surface, info));
					if (dWid == WidthRequest && dHei == HeightRequest)
						return surface.Snapshot();
				}
			}
		}
	}
}
