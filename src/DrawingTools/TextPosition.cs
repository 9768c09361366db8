/*
 * Two sets of text anchor positions: a finer one with corners and edge midpoints, and a coarser
 * one with corners and center.
 */
using System.ComponentModel;
using NinjaTrader.Cbi;

namespace NinjaTrader.NinjaScript.DrawingTools
{
	#region TextPositionFine

	[TypeConverter("NinjaTrader.Custom.ResourceEnumConverter")]
	public enum TextPositionFine
	{
		BottomLeft,
		BottomMiddle,
		BottomRight,
		MiddleLeft,
		MiddleRight,
		TopLeft,
		TopMiddle,
		TopRight
	}

	#endregion

	#region TextPosition

	[TypeConverter("NinjaTrader.Custom.ResourceEnumConverter")]
	public enum TextPosition
	{
		BottomLeft,
		BottomRight,
		/// <summary>
		/// Only this coarser set offers a center position.
		/// </summary>
		Center,
		TopLeft,
		TopRight
	}

	#endregion
}
