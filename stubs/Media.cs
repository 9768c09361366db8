// Stand-in for the platform's WPF brushes: a brush is only a colour name here; nothing is drawn.
namespace System.Windows.Media
{
	public record Brush(string Color)
	{
		public override string ToString() { return Color; }
	}

	public static class Brushes
	{
		public static readonly Brush Green = new Brush("Green");
		public static readonly Brush DodgerBlue = new Brush("DodgerBlue");
		public static readonly Brush Red = new Brush("Red");
	}
}
