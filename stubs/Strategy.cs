// Stand-in for the platform's strategy host. It runs a strategy through its states over a list of
// bars, keeps the bar series and the moving averages up to date, and fills its orders as a plain
// backtest: stop-market entries, the stop loss and profit target of each entry, and market exits.
// The settings the strategy sets in SetDefaults are stored and not acted on. Nothing is drawn, no
// broker is connected and there is no session-close exit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.NinjaScript.Indicators;

namespace NinjaTrader.NinjaScript.Strategies
{
	public abstract class Strategy
	{
		private readonly List<Indicator> indicators = new List<Indicator>();
		private readonly List<Order> working = new List<Order>();
		private readonly Dictionary<string, double> stops = new Dictionary<string, double>();
		private readonly Dictionary<string, double> targets = new Dictionary<string, double>();
		private string positionSignal;
		private DateTime clock;
		private int executions;

		public string Description { get; set; }
		public string Name { get; set; }
		public Calculate Calculate { get; set; }
		public int EntriesPerDirection { get; set; }
		public EntryHandling EntryHandling { get; set; }
		public bool IsExitOnSessionCloseStrategy { get; set; }
		public int ExitOnSessionCloseSeconds { get; set; }
		public bool IsFillLimitOnTouch { get; set; }
		public MaximumBarsLookBack MaximumBarsLookBack { get; set; }
		public OrderFillResolution OrderFillResolution { get; set; }
		public int Slippage { get; set; }
		public StartBehavior StartBehavior { get; set; }
		public TimeInForce TimeInForce { get; set; }
		public bool TraceOrders { get; set; }
		public RealtimeErrorHandling RealtimeErrorHandling { get; set; }
		public StopTargetHandling StopTargetHandling { get; set; }
		public int BarsRequiredToTrade { get; set; }
		public bool IsInstantiatedOnEachOptimizationIteration { get; set; }

		public State State { get; private set; }
		public int CurrentBar { get; private set; } = -1;
		public Series<DateTime> Time { get; } = new Series<DateTime>();
		public Series<double> High { get; } = new Series<double>();
		public Series<double> Low { get; } = new Series<double>();
		public Series<double> Close { get; } = new Series<double>();
		public Position Position { get; } = new Position();
		public Instrument Instrument { get; private set; }
		public double TickSize { get { return Instrument.MasterInstrument.TickSize; } }
		public List<Indicator> ChartIndicators { get; } = new List<Indicator>();

		public void SetState(State state)
		{
			State = state;
			OnStateChange();
		}

		/// <summary>Runs after SetDefaults and the caller's settings: Configure, DataLoaded,
		/// Historical, then each bar (its orders checked, then OnBarUpdate), then Terminated.</summary>
		public void Run(IEnumerable<Bar> bars, Instrument instrument)
		{
			Instrument = instrument;
			SetState(State.Configure);
			SetState(State.DataLoaded);
			SetState(State.Historical);
			foreach (Bar bar in bars)
			{
				clock = bar.Time;
				FillOrders(bar);
				CurrentBar++;
				Time.Add(bar.Time);
				High.Add(bar.High);
				Low.Add(bar.Low);
				Close.Add(bar.Close);
				foreach (Indicator indicator in indicators)
					indicator.Update(bar.Close);
				OnBarUpdate();
			}
			SetState(State.Terminated);
		}

		protected virtual void OnStateChange() { }

		protected virtual void OnBarUpdate() { }

		protected virtual void OnOrderUpdate(Order order, double limitPrice, double stopPrice, int quantity, int filled,
			double averageFillPrice, OrderState orderState, DateTime time, ErrorCode error, string comment) { }

		protected virtual void OnExecutionUpdate(Execution execution, string executionId, double price, int quantity,
			MarketPosition marketPosition, string orderId, DateTime time) { }

		protected void Print(string value) { Console.WriteLine(value); }

		protected SMA SMA(int period) { return Add(new SMA(period)); }

		protected EMA EMA(int period) { return Add(new EMA(period)); }

		protected WMA WMA(int period) { return Add(new WMA(period)); }

		protected HMA HMA(int period) { return Add(new HMA(period)); }

		protected TEMA TEMA(int period) { return Add(new TEMA(period)); }

		protected void AddChartIndicator(Indicator indicator) { ChartIndicators.Add(indicator); }

		protected Order EnterLongStopMarket(int barsInProgressIndex, bool isLiveUntilCancelled, int quantity, double stopPrice, string signalName)
		{
			return Submit(new Order(signalName, OrderAction.Buy, OrderType.StopMarket, quantity, stopPrice));
		}

		protected Order EnterShortStopMarket(int barsInProgressIndex, bool isLiveUntilCancelled, int quantity, double stopPrice, string signalName)
		{
			return Submit(new Order(signalName, OrderAction.SellShort, OrderType.StopMarket, quantity, stopPrice));
		}

		/// <summary>Sets the stop for the next fill of the entry; moves it if it is working.</summary>
		protected void SetStopLoss(string fromEntrySignal, CalculationMode mode, double value, bool isSimulatedStop)
		{
			stops[fromEntrySignal] = value;
			Move("Stop loss", fromEntrySignal, value);
		}

		protected void SetProfitTarget(string fromEntrySignal, CalculationMode mode, double value)
		{
			targets[fromEntrySignal] = value;
			Move("Profit target", fromEntrySignal, value);
		}

		protected Order ExitLong(string signalName, string fromEntrySignal)
		{
			return Exit(MarketPosition.Long, OrderAction.Sell, signalName);
		}

		protected Order ExitShort(string signalName, string fromEntrySignal)
		{
			return Exit(MarketPosition.Short, OrderAction.BuyToCover, signalName);
		}

		protected void CancelOrder(Order order)
		{
			if (order.OrderState != OrderState.Working)
				return;
			order.OrderState = OrderState.Cancelled;
			working.Remove(order);
			Raise(order);
		}

		private T Add<T>(T indicator) where T : Indicator
		{
			indicators.Add(indicator);
			return indicator;
		}

		private void Move(string name, string fromEntrySignal, double price)
		{
			if (fromEntrySignal == positionSignal)
				foreach (Order order in working.Where(o => o.Name == name))
					order.Price = price;
		}

		private Order Exit(MarketPosition side, OrderAction action, string name)
		{
			if (Position.MarketPosition != side)
				return null;
			return Submit(new Order(name, action, OrderType.Market, Position.Quantity, 0));
		}

		private Order Submit(Order order)
		{
			working.Add(order);
			Raise(order);
			return order;
		}

		private void Raise(Order order)
		{
			OnOrderUpdate(order, order.OrderType == OrderType.Limit ? order.Price : 0, order.OrderType == OrderType.StopMarket ? order.Price : 0,
				order.Quantity, order.OrderState == OrderState.Filled ? order.Quantity : 0, order.AverageFillPrice, order.OrderState,
				clock, ErrorCode.NoError, "");
		}

		/// <summary>Checks the working orders against a new bar: market orders fill at its Open; a
		/// stop or limit fills at its price, or at the Open where the bar opened beyond it. A stop
		/// loss placed before its target is checked first, so it wins where a bar reaches both.</summary>
		private void FillOrders(Bar bar)
		{
			foreach (Order order in working.OrderBy(o => o.OrderType != OrderType.Market).ToList())
			{
				if (order.OrderState != OrderState.Working)
					continue;
				bool buy = order.OrderAction == OrderAction.Buy || order.OrderAction == OrderAction.BuyToCover;
				if (order.OrderType == OrderType.Market)
					Fill(order, bar.Open);
				// A buy stop or a sell limit is reached as the price rises, the others as it falls.
				else if (buy != (order.OrderType == OrderType.Limit))
				{
					if (bar.High >= order.Price)
						Fill(order, Math.Max(order.Price, bar.Open));
				}
				else if (bar.Low <= order.Price)
					Fill(order, Math.Min(order.Price, bar.Open));
			}
		}

		private void Fill(Order order, double price)
		{
			order.OrderState = OrderState.Filled;
			order.AverageFillPrice = price;
			working.Remove(order);
			Position.MarketPosition = !order.IsEntry ? MarketPosition.Flat : order.OrderAction == OrderAction.Buy ? MarketPosition.Long : MarketPosition.Short;
			Position.Quantity = order.IsEntry ? order.Quantity : 0;
			Position.AveragePrice = order.IsEntry ? price : 0;
			Raise(order);
			OnExecutionUpdate(new Execution(order, order.Quantity), (++executions).ToString(CultureInfo.InvariantCulture), price,
				order.Quantity, Position.MarketPosition, order.Name, clock);
			if (order.IsEntry)
			{
				positionSignal = order.Name;
				OrderAction exit = order.OrderAction == OrderAction.Buy ? OrderAction.Sell : OrderAction.BuyToCover;
				if (stops.ContainsKey(order.Name))
					Submit(new Order("Stop loss", exit, OrderType.StopMarket, order.Quantity, stops[order.Name]));
				if (targets.ContainsKey(order.Name))
					Submit(new Order("Profit target", exit, OrderType.Limit, order.Quantity, targets[order.Name]));
			}
			else
				foreach (Order other in working.Where(o => !o.IsEntry).ToList())
					CancelOrder(other);
		}
	}
}
