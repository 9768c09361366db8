// Stand-in for the platform's GUI types the scripts name: plots, the property editor attribute and
// brush serialization. Nothing is drawn.
using System;
using System.Windows.Media;

namespace NinjaTrader.Gui
{
	public class Plot
	{
		public Brush Brush { get; set; }
		public int Width { get; set; }
	}

	public static class Serialize
	{
		public static string BrushToString(Brush brush) { return brush.ToString(); }

		public static Brush StringToBrush(string value) { return new Brush(value); }
	}

	[AttributeUsage(AttributeTargets.Property)]
	public class PropertyEditorAttribute : Attribute
	{
		public PropertyEditorAttribute(string editorKey) { }
	}
}
