/*
 * Defines five marker sizes, ordered from extra small to extra large.
 */
using System.ComponentModel;
using NinjaTrader.Cbi;

namespace NinjaTrader.NinjaScript.DrawingTools
{
	[TypeConverter(typeof(NinjaTrader.Core.CoreEnumConverter))]
	public enum ChartMarkerSize
	{
		ExtraSmall,
		Small,
		Medium,
		Large,
		ExtraLarge
	}
}
