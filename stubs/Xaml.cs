// stand-in for Xamarin.Forms' XAML loader: builds the page from its embedded XAML at run time
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Xamarin.Forms.Xaml
{
	public static class Extensions
	{
		static readonly XNamespace x = "http://schemas.microsoft.com/winfx/2009/xaml";

		public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType) where TXaml : Element
		{
			var assembly = callingType.Assembly;
			string sName = assembly.GetManifestResourceNames().First(s => s.EndsWith("." + callingType.Name + ".xaml"));
			Fill(view, XElement.Load(assembly.GetManifestResourceStream(sName)), view);
			return view;
		}

		static void Fill(object obj, XElement xElement, Element root)
		{
			var type = obj.GetType();
			foreach (var xAttr in xElement.Attributes().Where(a => !a.IsNamespaceDeclaration))
			{
				if (xAttr.Name == x + "Name")
					root.names[xAttr.Value] = obj;
				if (xAttr.Name.Namespace != XNamespace.None)
					continue;
				var ev = type.GetEvent(xAttr.Name.LocalName);
				if (ev != null)
					ev.AddEventHandler(obj, Delegate.CreateDelegate(ev.EventHandlerType, root, xAttr.Value));
				else
				{
					var prop = type.GetProperty(xAttr.Name.LocalName);
					// This stub converts values only with Convert.ChangeType, unlike Xamarin.Forms
					// XAML with its type converters and markup extensions.
					prop.SetValue(obj, Convert.ChangeType(xAttr.Value, prop.PropertyType, CultureInfo.InvariantCulture));
				}
			}
			foreach (var xChild in xElement.Elements())
			{
				// default namespace: Xamarin.Forms; else clr-namespace:NS;assembly=...
				string sNs = xChild.Name.NamespaceName;
				string sType = (sNs.StartsWith("clr-namespace:") ? sNs.Substring(14).Split(';')[0] : "Xamarin.Forms") + "." + xChild.Name.LocalName;
				var child = Activator.CreateInstance(typeof(Element).Assembly.GetType(sType) ?? root.GetType().Assembly.GetType(sType, true));
				Fill(child, xChild, root);
				var children = type.GetProperty("Children");
				if (children != null)
					((IList)children.GetValue(obj)).Add(child);
				else
					type.GetProperty("Content").SetValue(obj, child);
			}
		}
	}
}
