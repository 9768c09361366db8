// Stand-in for the platform's bar data: one bar a line of its text import format,
// "yyyyMMdd HHmmss;open;high;low;close;volume", the time being the bar's close.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace NinjaTrader.Data
{
	public class Bar
	{
		public Bar(DateTime time, double open, double high, double low, double close, long volume)
		{
			Time = time;
			Open = open;
			High = high;
			Low = low;
			Close = close;
			Volume = volume;
		}

		public DateTime Time { get; }
		public double Open { get; }
		public double High { get; }
		public double Low { get; }
		public double Close { get; }
		public long Volume { get; }

		public static List<Bar> Load(string path)
		{
			return File.ReadLines(path).Where(line => line.Trim().Length > 0).Select(Parse).ToList();
		}

		private static Bar Parse(string line)
		{
			string[] f = line.Split(';');
			Func<int, double> price = i => double.Parse(f[i], CultureInfo.InvariantCulture);
			return new Bar(DateTime.ParseExact(f[0].Trim(), "yyyyMMdd HHmmss", CultureInfo.InvariantCulture),
				price(1), price(2), price(3), price(4), long.Parse(f[5], CultureInfo.InvariantCulture));
		}
	}
}
