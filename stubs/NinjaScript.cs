// Stand-in for the platform's script base types: series, states, the settings' enums (stored, not
// acted on), the property attribute and the empty performance metric base.
using System;
using System.Collections.Generic;

namespace NinjaTrader.NinjaScript
{
	public interface ISeries<T>
	{
		T this[int barsAgo] { get; }
	}

	/// <summary>[0] is the current bar, [1] the one before.</summary>
	public class Series<T> : ISeries<T>
	{
		private readonly List<T> values = new List<T>();

		public T this[int barsAgo] { get { return values[values.Count - 1 - barsAgo]; } }

		internal void Add(T value) { values.Add(value); }
	}

	public enum State { SetDefaults, Configure, DataLoaded, Historical, Terminated }

	public enum Calculate { OnBarClose }

	public enum EntryHandling { AllEntries }

	public enum MaximumBarsLookBack { TwoHundredFiftySix }

	public enum OrderFillResolution { Standard }

	public enum StartBehavior { WaitUntilFlat }

	public enum RealtimeErrorHandling { StopCancelClose }

	public enum StopTargetHandling { PerEntryExecution }

	public enum CalculationMode { Price }

	[AttributeUsage(AttributeTargets.Property)]
	public class NinjaScriptPropertyAttribute : Attribute { }

	public class PerformanceMetricBase { }
}
