// The start: reads a bars file, creates MA3Scalping, applies each Setting=Value as the platform's
// settings grid would (through the property's converter, checked against its [Range]), runs it on
// the stand-in host and lists the indicators put on the chart.
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.NinjaScript;
using NinjaTrader.NinjaScript.Indicators;
using NinjaTrader.NinjaScript.Strategies.IxnoTix_Testes;

if (args.Length == 0)
{
	Console.Error.WriteLine("usage: example BARS_FILE [Setting=Value ...]");
	return 2;
}

var strategy = new MA3Scalping();
strategy.SetState(State.SetDefaults);
foreach (string setting in args.Skip(1))
{
	string[] pair = setting.Split('=', 2);
	PropertyDescriptor property = TypeDescriptor.GetProperties(strategy)[pair[0]];
	object value = null;
	try
	{
		value = property?.Converter.ConvertFromInvariantString(pair[1]);
	}
	catch (Exception)
	{
		// An unknown name, a missing value or one the converter does not take.
	}
	RangeAttribute range = property?.Attributes.OfType<RangeAttribute>().FirstOrDefault();
	if (value == null || (range != null && !range.IsValid(value)))
	{
		Console.Error.WriteLine("Invalid setting: " + setting);
		return 2;
	}
	property.SetValue(strategy, value);
}

var instrument = new Instrument();
instrument.MasterInstrument.TickSize = 0.25;
instrument.MasterInstrument.PointValue = 50;
strategy.Run(Bar.Load(args[0]), instrument);

foreach (Indicator indicator in strategy.ChartIndicators)
	Console.WriteLine("Chart: " + indicator.GetType().Name + "(" + indicator.Period + ") " + indicator.Plots[0].Brush + " width " + indicator.Plots[0].Width);
return 0;
