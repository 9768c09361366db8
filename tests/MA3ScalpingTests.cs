using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.NinjaScript;
using NinjaTrader.NinjaScript.Strategies.IxnoTix_Testes;
using Xunit;

// Print goes to the console, which the tests capture one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class MA3ScalpingTests
{
	// A long setup on SMA 2/4/8, each bar "open high low close": closes rising 100..110, a pullback
	// between the fast and slow averages (phase 1), a close back above the fast (buy stop at 113,
	// stop 109, target 113 + 4 x 1.5 = 119), the fill at 113, then the target or the stop.
	private static readonly string[] Rise = Enumerable.Range(100, 11).Select(c => (c - 1) + " " + (c + 1) + " " + (c - 2) + " " + c).ToArray();
	private static readonly string[] Setup = Rise.Concat(new[] { "110 110 107 108", "109 113 109 112" }).ToArray();
	/// <summary>
	/// With the buy stop at 113, Fill's high of 114 reaches it and its open of 112 is below it, so
	/// the stub fills at 113. Target's high of 120 reaches the 119 limit, a 6-point win of 6 x 50 =
	/// $300. Stop's low of 108 reaches 109, a 4-point loss of $200.
	/// </summary>
	private const string Fill = "112 114 111 113", Target = "113 120 112 119", Stop = "113 114 108 109";
	private static readonly DateTime Day = new DateTime(2026, 3, 2, 10, 0, 0);

	/// <summary>
	/// SetDefaults must run first, because it assigns the defaults that the lines below and the
	/// caller's settings then override.
	/// </summary>
	private static MA3Scalping Strategy(Action<MA3Scalping> settings = null)
	{
		var strategy = new MA3Scalping();
		strategy.SetState(State.SetDefaults);
		strategy.TipoMedia = TipoMediaMovel.SMA;
		strategy.PeriodoMaRapida = 2;
		strategy.PeriodoMaMedia = 4;
		strategy.PeriodoMaLenta = 8;
		strategy.BarsRequiredToTrade = 8;
		settings?.Invoke(strategy);
		return strategy;
	}

	// Bars a minute apart from the given time; mirrored (220 - price), a long setup becomes a short one.
	private static IEnumerable<Bar> Bars(DateTime start, bool mirror, params string[] bars)
	{
		return bars.Select((bar, i) =>
		{
			// Mapping each price p to 220 - p turns the old low into the new high, so the next
			// line swaps high and low. For example, Fill "112 114 111 113" becomes open 108, high
			// 109, low 106, close 107. Volume is left at 0.
			double[] p = bar.Split(' ').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).Select(v => mirror ? 220 - v : v).ToArray();
			return new Bar(start.AddMinutes(i), p[0], mirror ? p[2] : p[1], mirror ? p[1] : p[2], p[3], 0);
		});
	}

	private static string Run(MA3Scalping strategy, IEnumerable<Bar> bars)
	{
		var instrument = new Instrument();
		instrument.MasterInstrument.TickSize = 0.25;
		instrument.MasterInstrument.PointValue = 50;
		// Print writes to Console.Out, so output goes to a StringWriter during the run, and
		// finally restores the console even if the run throws.
		TextWriter console = Console.Out;
		var output = new StringWriter();
		Console.SetOut(output);
		try { strategy.Run(bars, instrument); }
		finally { Console.SetOut(console); }
		return output.ToString();
	}

	private static string Run(Action<MA3Scalping> settings, bool mirror, params string[] bars)
	{
		return Run(Strategy(settings), Bars(Day, mirror, bars));
	}

	/// <summary>
	/// Regex.Escape makes "$", "(" and "." match literally, and matches are counted without
	/// overlap.
	/// </summary>
	private static int Count(string output, string text) { return Regex.Matches(output, Regex.Escape(text)).Count; }

	[Fact]
	public void LongPullbackPlacesBuyStopFillsAndBooksTheTarget()
	{
		string output = Run(null, false, Setup.Append(Fill).Append(Target).ToArray());

		Assert.Contains("FASE 1 LONG ATIVADA", output);
		Assert.Contains("ORDEM LONG COLOCADA: Entrada=113 Stop=109 Alvo=119 Lotes=1", output);
		Assert.Contains("LONG EXECUTADO! Entrada=113", output);
		Assert.Contains("TRADE #1 | Resultado: $300.00 | PnL Dia: $300.00 | Stops: 0/∞ | Wins: 1", output);
	}

	[Fact]
	public void ShortFillsAndItsStopCountsAsALoss()
	{
		// Mirrored, the entry is 220 - 113 = 107. The Stop bar becomes high 112, which reaches the
		// 111 stop: 4 points against, $-200.
		string output = Run(null, true, Setup.Append(Fill).Append(Stop).ToArray());

		Assert.Contains("ORDEM SHORT COLOCADA: Entrada=107 Stop=111 Alvo=101 Lotes=1", output);
		Assert.Contains("SHORT EXECUTADO! Entrada=107", output);
		Assert.Contains("TRADE #1 | Resultado: $-200.00 | PnL Dia: $-200.00 | Stops: 1/∞ | Wins: 0", output);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void PendingEntryIsCancelledBelowTheFastAndInvalidatedBelowTheSlow(bool mirror)
	{
		string side = mirror ? "SHORT" : "LONG";
		// The below-fast bar stays under the 113 stop and closes at 110.5, while the below-slow
		// bar drops to 101. The checks on belowSlow look only at the text after the order was
		// placed.
		string belowFast = Run(null, mirror, Setup.Append("112 112.5 110 110.5").Append(Target).ToArray());
		string belowSlow = Run(null, mirror, Setup.Append("108 109 100 101").Append(Target).ToArray());

		Assert.Contains("ORDEM " + side + " CANCELADA", belowFast);
		Assert.Contains(side + " INVALIDADO", belowSlow.Split("COLOCADA")[1]);
		Assert.Contains(side + " RESETADO", belowSlow.Split("COLOCADA")[1]);
		Assert.DoesNotContain("EXECUTADO", belowFast + belowSlow);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void DisabledDirectionPlacesNoOrders(bool mirror)
	{
		string output = Run(s => { s.HabilitarCompra = mirror; s.HabilitarVenda = !mirror; }, mirror, Setup.Append(Fill).Append(Target).ToArray());

		Assert.DoesNotContain("FASE 1", output);
		Assert.DoesNotContain("COLOCADA", output);
		Assert.DoesNotContain("EXECUTADO", output);
	}

	[Theory]
	[InlineData(TipoMediaMovel.SMA)]
	[InlineData(TipoMediaMovel.EMA)]
	[InlineData(TipoMediaMovel.WMA)]
	[InlineData(TipoMediaMovel.HMA)]
	[InlineData(TipoMediaMovel.TEMA)]
	public void AverageKindAndPeriodsGoOnTheChartWithColoursAndWidth(TipoMediaMovel kind)
	{
		MA3Scalping strategy = Strategy(s => { s.TipoMedia = kind; s.EspessuraLinha = 3; });
		// An empty bar list still runs every state, so the averages are created and put on the
		// chart without any bar.
		Run(strategy, new Bar[0]);

		Assert.Equal(new[] { kind + "(2) Green 3", kind + "(4) DodgerBlue 3", kind + "(8) Red 3" },
			strategy.ChartIndicators.Select(i => i.GetType().Name + "(" + i.Period + ") " + i.Plots[0].Brush + " " + i.Plots[0].Width));
	}

	[Fact]
	public void HiddenAveragesLeaveTheChartEmpty()
	{
		MA3Scalping strategy = Strategy(s => s.MostrarMedias = false);
		Run(strategy, new Bar[0]);

		Assert.Empty(strategy.ChartIndicators);
	}

	[Fact]
	public void SavedColourStringGivesBackTheBrush()
	{
		MA3Scalping strategy = Strategy(s => s.CorMaRapidaSerialize = "Orange");
		Run(strategy, new Bar[0]);

		Assert.Equal("Orange", strategy.ChartIndicators[0].Plots[0].Brush.ToString());
		Assert.Equal("Orange", strategy.CorMaRapidaSerialize);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void BreakEvenMovesTheStopAndThatExitCountsAsAStop(bool mirror)
	{
		// Fill at 113, target 119: 50% of the way is 116; the stop moves to 113 + 4 x 0.25 = 114.
		Action<MA3Scalping> settings = s => { s.UsarBreakEven = true; s.PercentualAtivaBreakEven = 50; s.TicksBreakEven = 4; };
		// After the fill, the 115 high falls short of the 116 trigger and the 117 high reaches it,
		// moving the stop to 114. The low of 113 then exits at the moved stop, 1 point or $50,
		// which the test expects to be counted as a stop.
		string output = Run(settings, mirror, Setup.Append(Fill).Append("113 115 112 114").Append("114 117 113 116").Append("115 115.5 113 113.5").ToArray());
		// The trigger bar closes back under 114: the stop waits for a close beyond it, and the target is hit.
		string closedBack = Run(settings, mirror, Setup.Append(Fill).Append("114 117 113 113.75").Append("113.5 118 113 117").Append("117 120 116 119").ToArray());

		// Exactly once: the break-even message must not repeat on later bars.
		Assert.Equal(1, Count(output, "BREAK-EVEN ATIVADO " + (mirror ? "SHORT: Novo Stop=106" : "LONG: Novo Stop=114")));
		Assert.Contains("TRADE #1 | Resultado: $50.00 | PnL Dia: $50.00 | Stops: 1/", output);
		Assert.Contains("TRADE #1 | Resultado: $300.00 | PnL Dia: $300.00 | Stops: 0/∞ | Wins: 1", closedBack);
	}

	[Fact]
	public void TradingHoursGateSetupsCancelPendingAndCloseAtTheClosingTime()
	{
		// Bars run from 10:00, a minute apart: the setup's order goes in at 10:12, fills at 10:13.
		Action<MA3Scalping> hours(string start, string end, string close) => s =>
		{
			s.UsarControleHorario = true;
			s.HorarioInicio = DateTime.Parse(start, CultureInfo.InvariantCulture);
			s.HorarioFim = DateTime.Parse(end, CultureInfo.InvariantCulture);
			s.HorarioFechamento = DateTime.Parse(close, CultureInfo.InvariantCulture);
		};
		// In early, entries start at 10:13, after the setup bars end at 10:12, so no phase begins.
		// In late, the order goes in at the 10:12 end time and must not fill at 10:14, though that
		// bar's high reaches 113. In closing, the position filled at 10:13 is closed at market,
		// and the exit fills at the next bar's open of 115, a 2-point gain of $100.
		string early = Run(hours("10:13", "11:00", "11:30"), false, Setup.Append(Fill).ToArray());
		string late = Run(hours("10:00", "10:12", "11:30"), false, Setup.Append("112 112.5 111 112").Append(Target).ToArray());
		string closing = Run(hours("10:00", "10:13", "10:14"), false, Setup.Append(Fill).Append("113 115 112 114").Append("115 116 114 115").ToArray());

		Assert.DoesNotContain("FASE 1", early);
		Assert.Contains("COLOCADA", late);
		Assert.DoesNotContain("EXECUTADO", late);
		Assert.Contains("FECHAMENTO POR HORÁRIO", closing);
		Assert.Contains("TRADE #1 | Resultado: $100.00", closing);
	}

	[Theory]
	[InlineData(true, true, false, Stop, "LIMITE DE STOPS DIÁRIOS ATINGIDO (1/1)")]
	[InlineData(false, true, false, Stop, "LIMITE DE PERDA DIÁRIA ATINGIDO ($-200.00/$-200.00)")]
	[InlineData(false, false, true, Target, "META DE GANHO DIÁRIO ATINGIDA ($300.00/$300.00)")]
	public void DailyLimitClosesTheDayToEntriesUntilTheNextDay(bool stops, bool loss, bool gain, string exit, string reason)
	{
		MA3Scalping strategy = Strategy(s =>
		{
			s.UsarLimiteStopsDiarios = stops;
			s.MaxStopsDiarios = 1;
			s.UsarLimitePerdaDiaria = loss;
			s.MaxPerdaDiaria = 200;
			s.UsarLimiteGanhoDiario = gain;
			s.MaxGanhoDiario = 300;
		});
		// Day one replays the setup after the exit, and that replay must place no order. The
		// second LONG order comes only from the next day's setup, after NOVO DIA.
		string output = Run(strategy, Bars(Day, false, Setup.Append(Fill).Append(exit).Concat(Setup).ToArray())
			.Concat(Bars(Day.AddDays(1), false, Setup)));

		Assert.Contains("DIA ENCERRADO: " + reason, output);
		Assert.Equal(2, Count(output, "ORDEM LONG COLOCADA"));
		Assert.Contains("NOVO DIA", output.Split("COLOCADA")[1]);
	}

	[Fact]
	public void NewDayPrintsTheSummaryAndResetsTheCounters()
	{
		// Day one books the $300 target and day two the $200 stop. The summary lines carry day
		// one's totals, and the trade numbering starts again at #1.
		string output = Run(Strategy(), Bars(Day, false, Setup.Append(Fill).Append(Target).ToArray())
			.Concat(Bars(Day.AddDays(1), false, Setup.Append(Fill).Append(Stop).ToArray())));

		Assert.Contains("RESUMO FINAL DO DIA:", output);
		Assert.Contains("PnL Total: $300.00", output);
		Assert.Contains("Stops: 0 | Wins: 1", output);
		Assert.Contains("Total Trades: 1", output);
		Assert.Contains("TRADE #1 | Resultado: $-200.00 | PnL Dia: $-200.00 | Stops: 1/∞ | Wins: 0", output);
	}
}
