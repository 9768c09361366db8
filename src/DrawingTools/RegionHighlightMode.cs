/*
 * Internal choice between highlighting a chart region by time or by price.
 */
using NinjaTrader.Cbi;

namespace NinjaTrader.NinjaScript.DrawingTools
{
	internal enum RegionHighlightMode
	{
		Time,
		Price
	}
}
