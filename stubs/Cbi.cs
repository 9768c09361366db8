// Stand-in for the platform's orders, executions, positions and instruments: plain data that the
// stand-in Strategy fills as a backtest would. No broker is connected.
namespace NinjaTrader.Cbi
{
	public enum OrderAction { Buy, BuyToCover, Sell, SellShort }

	public enum OrderState { Working, Filled, Cancelled, Rejected }

	public enum OrderType { Market, Limit, StopMarket }

	public enum MarketPosition { Flat, Long, Short }

	public enum TimeInForce { Gtc }

	public enum ErrorCode { NoError }

	public class Order
	{
		public Order(string name, OrderAction orderAction, OrderType orderType, int quantity, double price)
		{
			Name = name;
			OrderAction = orderAction;
			OrderType = orderType;
			Quantity = quantity;
			Price = price;
		}

		public string Name { get; }
		public OrderAction OrderAction { get; }
		public OrderType OrderType { get; }
		public int Quantity { get; }
		// The stop price of a stop order or the limit price of a limit order.
		public double Price { get; internal set; }
		public OrderState OrderState { get; internal set; }
		public double AverageFillPrice { get; internal set; }

		internal bool IsEntry { get { return OrderAction == OrderAction.Buy || OrderAction == OrderAction.SellShort; } }
	}

	public class Execution
	{
		public Execution(Order order, int quantity)
		{
			Order = order;
			Quantity = quantity;
		}

		public Order Order { get; }
		public int Quantity { get; }
	}

	public class Position
	{
		public MarketPosition MarketPosition { get; internal set; }
		public int Quantity { get; internal set; }
		public double AveragePrice { get; internal set; }
	}

	public class MasterInstrument
	{
		public double TickSize { get; set; }
		public double PointValue { get; set; }
	}

	public class Instrument
	{
		public MasterInstrument MasterInstrument { get; } = new MasterInstrument();
	}
}
