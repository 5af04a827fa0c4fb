// stand-in for Xamarin.Forms: only the members that the app, its XAML and example/ call
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms
{
	public class Element
	{
		internal Dictionary<string, object> names = new Dictionary<string, object>();

		public T FindByName<T>(string sName) => names.TryGetValue(sName, out var obj) ? (T)obj : default(T);
	}

	public class Application : Element
	{
		public Page MainPage { get; set; }
	}

	public class Page : Element
	{
		public string Title { get; set; }
		public Thickness Padding { get; set; }
		public ImageSource IconImageSource { get; set; }
	}

	public class ContentPage : Page
	{
		public View Content { get; set; }
	}

	public class TabbedPage : Page
	{
		public IList<Page> Children { get; } = new List<Page>();
		public Page CurrentPage { get; set; }
	}

	public class View : Element
	{
		public double WidthRequest { get; set; } = -1;
		public double HeightRequest { get; set; } = -1;
		public IList<TapGestureRecognizer> GestureRecognizers { get; } = new List<TapGestureRecognizer>();
	}

	public class Layout : View
	{
		// the phone lays the views out again; here the host repaints a canvas whose size request changed
		public void ForceLayout() { }
	}

	public class ScrollView : Layout
	{
		public View Content { get; set; }
	}

	public class StackLayout : Layout
	{
		public IList<View> Children { get; } = new List<View>();
	}

	public class Label : View
	{
		public string Text { get; set; }
	}

	public class Image : View
	{
		public ImageSource Source { get; set; }
	}

	public class Entry : View
	{
		string sText;

		public event EventHandler<TextChangedEventArgs> TextChanged;

		public string Text
		{
			get => sText;
			set
			{
				if (sText == value)
					return;
				sText = value;
				TextChanged?.Invoke(this, new TextChangedEventArgs());
			}
		}
	}

	/// <summary>
	/// Carries no text in this stub, unlike Xamarin.Forms, whose TextChangedEventArgs gives
	/// OldTextValue and NewTextValue.
	/// </summary>
	public class TextChangedEventArgs : EventArgs { }

	public class Picker : View
	{
		int iSelectedIndex = -1;

		public event EventHandler SelectedIndexChanged;

		public Picker()
		{
			// the selection stays within the items; no items select -1
			var items = new ObservableCollection<string>();
			items.CollectionChanged += (s, e) => SelectedIndex = Math.Min(SelectedIndex, items.Count - 1);
			Items = items;
		}

		public IList<string> Items { get; }

		public int SelectedIndex
		{
			get => iSelectedIndex;
			set
			{
				if (iSelectedIndex == value)
					return;
				iSelectedIndex = value;
				SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
			}
		}
	}

	public class TapGestureRecognizer
	{
		public event EventHandler Tapped;

		public void SendTapped(View sender) => Tapped?.Invoke(sender, EventArgs.Empty);
	}

	public class ImageSource
	{
		public string File { get; private set; }
		public Func<Stream> Stream { get; private set; }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ImageSource FromResource(string sResource)
		{
			var assembly = Assembly.GetCallingAssembly();
			return new ImageSource { Stream = () => assembly.GetManifestResourceStream(sResource) };
		}

		/// <summary>
		/// This stub only keeps the name in File and gives no Stream, while Xamarin.Forms turns a
		/// file name into a FileImageSource that can load it.
		/// </summary>
		public static implicit operator ImageSource(string sFile) => new ImageSource { File = sFile };
	}

	public struct Thickness
	{
		public double Left, Top, Right, Bottom;

		public Thickness(double left, double top, double right, double bottom)
		{
			Left = left; Top = top; Right = right; Bottom = bottom;
		}
	}

	public static class Device
	{
		public const string iOS = "iOS";

		// set by the host
		public static string RuntimePlatform { get; set; }
	}
}
