// Stand-in for the platform's moving averages, computed on the close, one value a bar. Plots[0]
// holds the brush and width a chart would use; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using NinjaTrader.Gui;

namespace NinjaTrader.NinjaScript.Indicators
{
	public abstract class Indicator
	{
		protected readonly List<double> Input = new List<double>();

		protected Indicator(int period) { Period = period; }

		public int Period { get; }
		public Series<double> Value { get; } = new Series<double>();
		public Plot[] Plots { get; } = { new Plot() };

		internal double Update(double input)
		{
			Input.Add(input);
			double value = Compute(input);
			Value.Add(value);
			return value;
		}

		protected abstract double Compute(double input);
	}

	/// <summary>Mean of the last Period inputs (of fewer at the start).</summary>
	public class SMA : Indicator
	{
		public SMA(int period) : base(period) { }

		protected override double Compute(double input) { return Input.Skip(Math.Max(0, Input.Count - Period)).Average(); }
	}

	/// <summary>Starts at the first input, then moves 2/(Period+1) of the way to each input.</summary>
	public class EMA : Indicator
	{
		public EMA(int period) : base(period) { }

		protected override double Compute(double input)
		{
			return Input.Count == 1 ? input : Value[0] + 2.0 / (Period + 1) * (input - Value[0]);
		}
	}

	/// <summary>Weights Period..1 over the last Period inputs, the newest heaviest.</summary>
	public class WMA : Indicator
	{
		public WMA(int period) : base(period) { }

		protected override double Compute(double input)
		{
			int n = Math.Min(Period, Input.Count);
			double sum = 0, weights = 0;
			for (int i = 0; i < n; i++)
			{
				sum += (n - i) * Input[Input.Count - 1 - i];
				weights += n - i;
			}
			return sum / weights;
		}
	}

	/// <summary>WMA over round(sqrt(Period)) bars of 2 x WMA(Period/2) - WMA(Period).</summary>
	public class HMA : Indicator
	{
		private readonly WMA half, full, smooth;

		public HMA(int period) : base(period)
		{
			half = new WMA(Math.Max(1, period / 2));
			full = new WMA(period);
			smooth = new WMA((int)Math.Round(Math.Sqrt(period)));
		}

		protected override double Compute(double input) { return smooth.Update(2 * half.Update(input) - full.Update(input)); }
	}

	/// <summary>3 x E1 - 3 x E2 + E3, E1 the EMA of the input, E2 the EMA of E1, E3 the EMA of E2.</summary>
	public class TEMA : Indicator
	{
		private readonly EMA e1, e2, e3;

		public TEMA(int period) : base(period)
		{
			e1 = new EMA(period);
			e2 = new EMA(period);
			e3 = new EMA(period);
		}

		protected override double Compute(double input)
		{
			double v1 = e1.Update(input), v2 = e2.Update(v1);
			return 3 * v1 - 3 * v2 + e3.Update(v2);
		}
	}
}
