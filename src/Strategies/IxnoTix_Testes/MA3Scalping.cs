using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows.Media;
using System.Xml.Serialization;
using NinjaTrader.Cbi;
using NinjaTrader.Gui;

namespace NinjaTrader.NinjaScript.Strategies.IxnoTix_Testes
{
	public class MA3Scalping : Strategy
	{
		private ISeries<double> maRapida;
		private ISeries<double> maMedia;
		private ISeries<double> maLenta;

		private NinjaTrader.NinjaScript.Indicators.Indicator indMaRapida;
		private NinjaTrader.NinjaScript.Indicators.Indicator indMaMedia;
		private NinjaTrader.NinjaScript.Indicators.Indicator indMaLenta;

		// LONG - Variáveis de controle
		private bool fase1Long = false;
		private bool invalidadoLong = false;
		private double entradaPrecoLong = 0;
		private double stopPrecoLong = 0;
		private double alvoPrecoLong = 0;
		private Order ordemEntradaLong = null;

		// SHORT - Variáveis de controle
		private bool fase1Short = false;
		private bool invalidadoShort = false;
		private double entradaPrecoShort = 0;
		private double stopPrecoShort = 0;
		private double alvoPrecoShort = 0;
		private Order ordemEntradaShort = null;
		
		// VARIÁVEIS PARA BREAK-EVEN
		private bool breakEvenAtivadoLong = false;
		private bool breakEvenAtivadoShort = false;
		private double precoEntradaReal = 0;

		// VARIÁVEIS PARA CONTROLE DIÁRIO
		private DateTime diaAtual = DateTime.MinValue;
		private int stopsDiarios = 0;
		private int winsDiarios = 0;
		private int tradesHojeDiarios = 0;
		private double pnlDiario = 0;
		private bool diaEncerrado = false;
		private string motivoEncerramento = "";

		protected override void OnStateChange()
		{
			if (State == State.SetDefaults)
			{
				Description = @"Estratégia de Pullback em 3 Médias Móveis com Gerenciamento de Risco Avançado";
				Name = "MA3Scalping";
				Calculate = Calculate.OnBarClose;
				EntriesPerDirection = 1;
				EntryHandling = EntryHandling.AllEntries;
				IsExitOnSessionCloseStrategy = true;
				ExitOnSessionCloseSeconds = 30;
				IsFillLimitOnTouch = false;
				MaximumBarsLookBack = MaximumBarsLookBack.TwoHundredFiftySix;
				OrderFillResolution = OrderFillResolution.Standard;
				Slippage = 0;
				StartBehavior = StartBehavior.WaitUntilFlat;
				TimeInForce = TimeInForce.Gtc;
				TraceOrders = true;
				RealtimeErrorHandling = RealtimeErrorHandling.StopCancelClose;
				StopTargetHandling = StopTargetHandling.PerEntryExecution;
				BarsRequiredToTrade = 20;
				IsInstantiatedOnEachOptimizationIteration = true;
				
				// Parâmetros de Direção
				HabilitarCompra = true;
				HabilitarVenda = true;
				
				// Parâmetros das Médias
				TipoMedia = TipoMediaMovel.EMA;
				PeriodoMaRapida = 25;
				PeriodoMaMedia = 50;
				PeriodoMaLenta = 100;
				
				// Visualização
				MostrarMedias = true;
				CorMaRapida = Brushes.Green;
				CorMaMedia = Brushes.DodgerBlue;
				CorMaLenta = Brushes.Red;
				EspessuraLinha = 1;
				
				// Gerenciamento de Risco
				QuantidadeLotes = 1;
				MultiplicadorAlvo = 1.5;
				
				// Break-Even
				UsarBreakEven = false;
				PercentualAtivaBreakEven = 80; // 80% do alvo
				TicksBreakEven = 10; // +10 ticks da entrada
				
				// Controle de Horário
				UsarControleHorario = false;
				HorarioInicio = DateTime.Parse("09:30", System.Globalization.CultureInfo.InvariantCulture);
				HorarioFim = DateTime.Parse("16:00", System.Globalization.CultureInfo.InvariantCulture);
				HorarioFechamento = DateTime.Parse("16:30", System.Globalization.CultureInfo.InvariantCulture);
				
				// Controle Diário
				UsarLimiteStopsDiarios = false; // DESATIVADO por padrão
				MaxStopsDiarios = 2;
				UsarLimitePerdaDiaria = false; // DESATIVADO por padrão
				MaxPerdaDiaria = 250;
				UsarLimiteGanhoDiario = false; // DESATIVADO por padrão
				MaxGanhoDiario = 800;
			}
			else if (State == State.DataLoaded)
			{
				// INICIALIZA OS INDICADORES DE ACORDO COM O TIPO SELECIONADO
				switch (TipoMedia)
				{
					case TipoMediaMovel.SMA:
						indMaRapida = SMA(PeriodoMaRapida);
						indMaMedia = SMA(PeriodoMaMedia);
						indMaLenta = SMA(PeriodoMaLenta);
						break;
						
					case TipoMediaMovel.EMA:
						indMaRapida = EMA(PeriodoMaRapida);
						indMaMedia = EMA(PeriodoMaMedia);
						indMaLenta = EMA(PeriodoMaLenta);
						break;
						
					case TipoMediaMovel.WMA:
						indMaRapida = WMA(PeriodoMaRapida);
						indMaMedia = WMA(PeriodoMaMedia);
						indMaLenta = WMA(PeriodoMaLenta);
						break;
						
					case TipoMediaMovel.HMA:
						indMaRapida = HMA(PeriodoMaRapida);
						indMaMedia = HMA(PeriodoMaMedia);
						indMaLenta = HMA(PeriodoMaLenta);
						break;
						
					case TipoMediaMovel.TEMA:
						indMaRapida = TEMA(PeriodoMaRapida);
						indMaMedia = TEMA(PeriodoMaMedia);
						indMaLenta = TEMA(PeriodoMaLenta);
						break;
						
					default:
						indMaRapida = EMA(PeriodoMaRapida);
						indMaMedia = EMA(PeriodoMaMedia);
						indMaLenta = EMA(PeriodoMaLenta);
						break;
				}
				
				// Acessa as séries dos indicadores
				maRapida = indMaRapida.Value;
				maMedia = indMaMedia.Value;
				maLenta = indMaLenta.Value;

				// CONFIGURA A EXIBIÇÃO DAS MÉDIAS NO GRÁFICO
				if (MostrarMedias)
				{
					// Configura MA Rápida
					indMaRapida.Plots[0].Brush = CorMaRapida;
					indMaRapida.Plots[0].Width = EspessuraLinha;
					AddChartIndicator(indMaRapida);

					// Configura MA Média
					indMaMedia.Plots[0].Brush = CorMaMedia;
					indMaMedia.Plots[0].Width = EspessuraLinha;
					AddChartIndicator(indMaMedia);

					// Configura MA Lenta
					indMaLenta.Plots[0].Brush = CorMaLenta;
					indMaLenta.Plots[0].Width = EspessuraLinha;
					AddChartIndicator(indMaLenta);
				}
				
				// Inicializa variável de controle diário
				diaAtual = DateTime.MinValue;
			}
		}

		/// <summary>
		/// Runs once per closed bar (Calculate.OnBarClose). The order of steps matters: the day
		/// rollover first, then the trading-hours gate, then the closed-day gate, then the risk
		/// limits, then break-even, and only then the entry logic. Each gate that returns early
		/// keeps every later step from running on that bar.
		/// </summary>
		protected override void OnBarUpdate()
		{
			// No step runs before BarsRequiredToTrade bars exist, and that includes the daily
			// reset. The three averages therefore always have at least that many bars behind them
			// when compared.
			if (CurrentBar < BarsRequiredToTrade)
				return;

			// VERIFICAÇÃO DE NOVO DIA
			VerificarNovoDia();

			// CONTROLE DE HORÁRIO - Verifica se uma nova entrada pode ser feita
			bool podeNovaEntrada = true;
			// Only the time of day is compared, the date is ignored. The entry window is inclusive
			// at both ends.
			if (UsarControleHorario)
			{
				var horaAtual = Time[0].TimeOfDay;
				var inicio = HorarioInicio.TimeOfDay;
				var fim = HorarioFim.TimeOfDay;
				var fechamento = HorarioFechamento.TimeOfDay;
				
				// Verifica se está dentro do horário de negociação (pode fazer novas entradas)
				podeNovaEntrada = horaAtual >= inicio && horaAtual <= fim;
				
				// FECHAMENTO OBRIGATÓRIO - Fecha posição aberta se passou do horário de fechamento
				if (horaAtual >= fechamento && Position.MarketPosition != MarketPosition.Flat)
				{
					if (Position.MarketPosition == MarketPosition.Long)
					{
						ExitLong("Fechamento Horário", "CompraMA3");
					}
					else if (Position.MarketPosition == MarketPosition.Short)
					{
						ExitShort("Fechamento Horário", "VendaMA3");
					}
					
					Print(Time[0].ToString() + " - FECHAMENTO POR HORÁRIO");
					return;
				}
				
				// Fora do horário de novas entradas, cancela ordens pendentes
				if (!podeNovaEntrada)
				{
					CancelarOrdensAbertas();
					// Reseta as fases para evitar novas entradas
					fase1Long = false;
					fase1Short = false;
					return;
				}
			}
			
			// Se o dia foi encerrado, não processa mais entradas
			if (diaEncerrado)
			{
				if (Position.MarketPosition != MarketPosition.Flat && UsarBreakEven)
				{
					// Continua gerenciando BE mesmo após encerramento por limites
					GerenciarBreakEven();
				}
				return;
			}
			
			// VERIFICAÇÃO DE LIMITES DE RISCO (Stops, Perda, Ganho)
			if (VerificarLimitesRisco())
			{
				// Fecha posição se houver
				if (Position.MarketPosition == MarketPosition.Long)
				{
					ExitLong("Limite Risco", "CompraMA3");
					Print(Time[0].ToString() + " - POSIÇÃO LONG FECHADA: " + motivoEncerramento);
				}
				else if (Position.MarketPosition == MarketPosition.Short)
				{
					ExitShort("Limite Risco", "VendaMA3");
					Print(Time[0].ToString() + " - POSIÇÃO SHORT FECHADA: " + motivoEncerramento);
				}
				
				// Cancela todas as ordens pendentes
				CancelarOrdensAbertas();
				
				// Marca o dia como encerrado
				diaEncerrado = true;
				Print(Time[0].ToString() + " ========== DIA ENCERRADO: " + motivoEncerramento + " ==========");
				Print(Time[0].ToString() + " - Resumo: PnL=$" + pnlDiario.ToString("F2") + " | Stops=" + stopsDiarios + " | Wins=" + winsDiarios + " | Trades=" + tradesHojeDiarios);
				return;
			}
			
			// GERENCIAMENTO DE BREAK-EVEN (se habilitado) - Executa ANTES da nova lógica de entrada
			if (UsarBreakEven && Position.MarketPosition != MarketPosition.Flat)
			{
				GerenciarBreakEven();
			}

			// Avalia tendências
			bool tendenciaAlta = (maRapida[0] > maMedia[0] && maMedia[0] > maLenta[0]);
			bool tendenciaBaixa = (maRapida[0] < maMedia[0] && maMedia[0] < maLenta[0]);
			
			// Reseta BE quando flat
			if (Position.MarketPosition == MarketPosition.Flat)
			{
				breakEvenAtivadoLong = false;
				breakEvenAtivadoShort = false;
				precoEntradaReal = 0;
				
				// LÓGICA DE COMPRA
				if (HabilitarCompra)
				{
					ProcessarLogicaCompra(tendenciaAlta);
				}
				
				// LÓGICA DE VENDA
				if (HabilitarVenda)
				{
					ProcessarLogicaVenda(tendenciaBaixa);
				}
			}
			else
			{
				// RESET DE CONTROLES QUANDO POSIÇÃO ABERTA
				fase1Long = false;
				fase1Short = false;
				invalidadoLong = false;
				invalidadoShort = false;
				ordemEntradaLong = null;
				ordemEntradaShort = null;
			}
		}

		// ========== MÉTODOS DE CONTROLE DIÁRIO ==========
		
		private void VerificarNovoDia()
		{
			DateTime dataAtual = Time[0].Date;
			
			// Se mudou o dia, reseta os contadores
			if (dataAtual != diaAtual)
			{
				// Se não é a primeira vez, mostra o resumo do dia anterior
				if (diaAtual != DateTime.MinValue)
				{
					Print("========================================");
					Print(diaAtual.ToShortDateString() + " - RESUMO FINAL DO DIA:");
					Print("  PnL Total: $" + pnlDiario.ToString("F2"));
					Print("  Stops: " + stopsDiarios + " | Wins: " + winsDiarios);
					Print("  Total Trades: " + tradesHojeDiarios);
					Print("========================================");
				}
				
				// Atualiza para o novo dia
				diaAtual = dataAtual;
				stopsDiarios = 0;
				winsDiarios = 0;
				tradesHojeDiarios = 0;
				pnlDiario = 0;
				diaEncerrado = false;
				motivoEncerramento = "";
				
				Print(dataAtual.ToShortDateString() + " - NOVO DIA INICIADO - Contadores resetados");
			}
		}
		
		/// <summary>
		/// Limits are checked in a fixed order: stops, then loss, then gain. Only the first limit
		/// hit sets motivoEncerramento.
		/// </summary>
		private bool VerificarLimitesRisco()
		{
			// Verifica limite de stops diários
			if (UsarLimiteStopsDiarios && stopsDiarios >= MaxStopsDiarios)
			{
				motivoEncerramento = "LIMITE DE STOPS DIÁRIOS ATINGIDO (" + stopsDiarios + "/" + MaxStopsDiarios + ")";
				return true;
			}
			
			// Verifica limite de perda diária
			if (UsarLimitePerdaDiaria && pnlDiario <= -MaxPerdaDiaria)
			{
				motivoEncerramento = "LIMITE DE PERDA DIÁRIA ATINGIDO ($" + pnlDiario.ToString("F2") + "/$-" + MaxPerdaDiaria.ToString("F2") + ")";
				return true;
			}
			
			// Verifica limite de ganho diário
			if (UsarLimiteGanhoDiario && pnlDiario >= MaxGanhoDiario)
			{
				motivoEncerramento = "META DE GANHO DIÁRIO ATINGIDA ($" + pnlDiario.ToString("F2") + "/$" + MaxGanhoDiario.ToString("F2") + ")";
				return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// Drops both references after cancelling, so a later bar can place new entries without
		/// waiting for the cancel confirmation.
		/// </summary>
		private void CancelarOrdensAbertas()
		{
			// Cancela ordem de entrada LONG se existir
			if (ordemEntradaLong != null)
			{
				CancelOrder(ordemEntradaLong);
				ordemEntradaLong = null;
			}
			
			// Cancela ordem de entrada SHORT se existir
			if (ordemEntradaShort != null)
			{
				CancelOrder(ordemEntradaShort);
				ordemEntradaShort = null;
			}
		}
		
		/// <summary>
		/// Every counted exit adds to exactly one of stops or wins.
		/// </summary>
		private void AtualizarEstatisticasTrade(double lucro, bool foiStop)
		{
			tradesHojeDiarios++;
			pnlDiario += lucro;
			
			if (foiStop || lucro < 0)
			{
				stopsDiarios++;
			}
			else
			{
				winsDiarios++;
			}
			
			Print(Time[0].ToString() + " - TRADE #" + tradesHojeDiarios + " | Resultado: $" + lucro.ToString("F2") + " | PnL Dia: $" + pnlDiario.ToString("F2") + " | Stops: " + stopsDiarios + "/" + (UsarLimiteStopsDiarios ? MaxStopsDiarios.ToString() : "∞") + " | Wins: " + winsDiarios);
		}

		// ========== MÉTODOS AUXILIARES LONG ==========
		
		private void ProcessarLogicaCompra(bool tendenciaAlta)
		{
			// Se o preço fechou abaixo da MA Lenta, invalida o setup de COMPRA
			if (Close[0] < maLenta[0])
			{
				// Logs only on the first invalidation or when an armed setup is lost, to avoid
				// repeating the message on every bar.
				if (fase1Long || !invalidadoLong)
				{
					Print(Time[0].ToString() + " - LONG INVALIDADO: Fechou abaixo da MA Lenta");
				}
				fase1Long = false;
				invalidadoLong = true;

				if (ordemEntradaLong != null)
				{
					CancelOrder(ordemEntradaLong);
					ordemEntradaLong = null;
				}
			}

			// Resetar o estado de invalidado LONG quando fechar acima da MA Rápida
			if (invalidadoLong && Close[0] > maRapida[0])
			{
				invalidadoLong = false;
				Print(Time[0].ToString() + " - LONG RESETADO: Fechou acima da MA Rápida");
			}
		
			// Cancela se a condição para COMPRA não for mais válida
			if (ordemEntradaLong != null && Close[0] < maRapida[0])
			{
				CancelOrder(ordemEntradaLong);
				ordemEntradaLong = null;
				Print(Time[0].ToString() + " - ORDEM LONG CANCELADA: Fechou abaixo da MA Rápida");
			}
		
			// ENTRADA LONG - Só entra se estiver flat e não invalidado
			if (!fase1Long && !invalidadoLong && ordemEntradaLong == null && tendenciaAlta && Close[0] < maRapida[0] && Close[0] > maLenta[0])
			{
				fase1Long = true;
				Print(Time[0].ToString() + " - FASE 1 LONG ATIVADA: Pullback entre MA Rápida e MA Lenta");
			}

			// Phase two: once armed, a close back above the fast average places a buy stop at this
			// bar's High, with the stop at its Low.
			if (fase1Long && Close[0] > maRapida[0] && !invalidadoLong && ordemEntradaLong == null && tendenciaAlta)
			{
				// Preço de entrada, stop e alvo
				entradaPrecoLong = High[0];
				stopPrecoLong = Low[0];
				
				// Target is the risk times MultiplicadorAlvo. High 105, Low 101 and 1.5 give a
				// risk of 4 and a target of 105 + 6 = 111.
				double riscoLong = entradaPrecoLong - stopPrecoLong;
				alvoPrecoLong = entradaPrecoLong + (riscoLong * MultiplicadorAlvo);

				// Define Stop e Alvo
				SetStopLoss("CompraMA3", CalculationMode.Price, stopPrecoLong, false);
				SetProfitTarget("CompraMA3", CalculationMode.Price, alvoPrecoLong);
				
				// The entry is live until cancelled (isLiveUntilCancelled = true). The bars that
				// follow are what cancel it, on a close below the fast average or below the slow
				// one.
				ordemEntradaLong = EnterLongStopMarket(0, true, QuantidadeLotes, entradaPrecoLong, "CompraMA3");
				
				Print(Time[0].ToString() + " - ORDEM LONG COLOCADA: Entrada=" + entradaPrecoLong + " Stop=" + stopPrecoLong + " Alvo=" + alvoPrecoLong + " Lotes=" + QuantidadeLotes);
			}
		}

		// ========== MÉTODOS AUXILIARES SHORT ==========
		
		private void ProcessarLogicaVenda(bool tendenciaBaixa)
		{
			// Se o preço fechou ACIMA da MA Lenta, invalida o setup de VENDA
			if (Close[0] > maLenta[0])
			{
				if (fase1Short || !invalidadoShort)
				{
					Print(Time[0].ToString() + " - SHORT INVALIDADO: Fechou acima da MA Lenta");
				}
				fase1Short = false;
				invalidadoShort = true;

				if (ordemEntradaShort != null)
				{
					CancelOrder(ordemEntradaShort);
					ordemEntradaShort = null;
				}
			}

			// Resetar o estado de invalidado SHORT quando fechar abaixo da MA Rápida
			if (invalidadoShort && Close[0] < maRapida[0])
			{
				invalidadoShort = false;
				Print(Time[0].ToString() + " - SHORT RESETADO: Fechou abaixo da MA Rápida");
			}
		
			// Cancela se a condição para VENDA não for mais válida
			if (ordemEntradaShort != null && Close[0] > maRapida[0])
			{
				CancelOrder(ordemEntradaShort);
				ordemEntradaShort = null;
				Print(Time[0].ToString() + " - ORDEM SHORT CANCELADA: Fechou acima da MA Rápida");
			}
		
			// ENTRADA SHORT - Só entra se estiver flat e não invalidado
			if (!fase1Short && !invalidadoShort && ordemEntradaShort == null && tendenciaBaixa && Close[0] > maRapida[0] && Close[0] < maLenta[0])
			{
				fase1Short = true;
				Print(Time[0].ToString() + " - FASE 1 SHORT ATIVADA: Pullback entre MA Rápida e MA Lenta");
			}

			// A close back below the fast average places a sell stop at the Low, with the stop at
			// the High.
			if (fase1Short && Close[0] < maRapida[0] && !invalidadoShort && ordemEntradaShort == null && tendenciaBaixa)
			{
				// Preço de entrada, stop e alvo
				entradaPrecoShort = Low[0];  // Entrada no Low do candle
				stopPrecoShort = High[0];     // Stop no High do candle
				
				// High 105, Low 101 and 1.5 give a risk of 4 and a target of 101 - 6 = 95.
				double riscoShort = stopPrecoShort - entradaPrecoShort;
				alvoPrecoShort = entradaPrecoShort - (riscoShort * MultiplicadorAlvo);  // Alvo para baixo

				// Define Stop e Alvo
				SetStopLoss("VendaMA3", CalculationMode.Price, stopPrecoShort, false);
				SetProfitTarget("VendaMA3", CalculationMode.Price, alvoPrecoShort);
				
				ordemEntradaShort = EnterShortStopMarket(0, true, QuantidadeLotes, entradaPrecoShort, "VendaMA3");
				
				Print(Time[0].ToString() + " - ORDEM SHORT COLOCADA: Entrada=" + entradaPrecoShort + " Stop=" + stopPrecoShort + " Alvo=" + alvoPrecoShort + " Lotes=" + QuantidadeLotes);
			}
		}

		// ========== MÉTODO DE BREAK-EVEN ==========
		
		private void GerenciarBreakEven()
		{
			// ===== BREAK-EVEN PARA LONG =====
			if (Position.MarketPosition == MarketPosition.Long && !breakEvenAtivadoLong)
			{
				// Calcula percentual do caminho
				double distanciaPercorrida = (alvoPrecoLong - precoEntradaReal) * (PercentualAtivaBreakEven / 100.0);
				double precoGatilho = precoEntradaReal + distanciaPercorrida;
				// Move stop para entrada + X ticks
				double novoStop = precoEntradaReal + (TicksBreakEven * TickSize);
				
				// Se o preço atingiu o gatilho e fechou acima do novo stop
				if (High[0] >= precoGatilho && Close[0] > novoStop)
				{
					// Re-issuing SetStopLoss with the same signal name moves the existing stop for
					// that entry.
					SetStopLoss("CompraMA3", CalculationMode.Price, novoStop, false);
					breakEvenAtivadoLong = true;
					
					Print(Time[0].ToString() + " - BREAK-EVEN ATIVADO LONG: Novo Stop=" + novoStop + " (+" + TicksBreakEven + " ticks)");
				}
			}
			
			// ===== BREAK-EVEN PARA SHORT =====
			if (Position.MarketPosition == MarketPosition.Short && !breakEvenAtivadoShort)
			{
				// Calcula percentual do caminho (invertido para SHORT)
				double distanciaPercorrida = (precoEntradaReal - alvoPrecoShort) * (PercentualAtivaBreakEven / 100.0);
				double precoGatilho = precoEntradaReal - distanciaPercorrida;
				// Move stop para entrada - X ticks (SHORT)
				double novoStop = precoEntradaReal - (TicksBreakEven * TickSize);
				
				// Se o preço atingiu o gatilho (preço caiu) e fechou abaixo do novo stop
				if (Low[0] <= precoGatilho && Close[0] < novoStop)
				{
					SetStopLoss("VendaMA3", CalculationMode.Price, novoStop, false);
					breakEvenAtivadoShort = true;
					
					Print(Time[0].ToString() + " - BREAK-EVEN ATIVADO SHORT: Novo Stop=" + novoStop + " (+" + TicksBreakEven + " ticks)");
				}
			}
		}

		// ========== HANDLERS DE ORDEM ==========
		
		protected override void OnOrderUpdate(Order order, double limitPrice, double stopPrice,
			int quantity, int filled, double averageFillPrice,
			OrderState orderState, DateTime time, ErrorCode error, string comment)
		{
			// ===== ORDEM DE ENTRADA LONG =====
			if (order.Name == "CompraMA3")
			{
				ordemEntradaLong = order;
				
				// Entrada executada: guarda o preço real de entrada
				if (orderState == OrderState.Filled)
				{
					// The actual fill price, not the planned High/Low, is what break-even and the
					// daily P&L work from.
					precoEntradaReal = averageFillPrice;
					Print(Time[0].ToString() + " - LONG EXECUTADO! Entrada=" + precoEntradaReal + " Stop=" + stopPrecoLong + " Alvo=" + alvoPrecoLong + " Lotes=" + QuantidadeLotes);
					// After a fill the setup flags are cleared, so a new pullback has to form from
					// scratch once the position is flat again.
					ResetControlesLong();
				}
				
				// Ordem cancelada ou rejeitada: libera a referência
				if (orderState == OrderState.Cancelled || orderState == OrderState.Rejected)
				{
					ordemEntradaLong = null;
				}
			}
			
			// ===== ORDEM DE ENTRADA SHORT =====
			if (order.Name == "VendaMA3")
			{
				ordemEntradaShort = order;
				
				// Entrada executada: guarda o preço real de entrada
				if (orderState == OrderState.Filled)
				{
					precoEntradaReal = averageFillPrice;
					Print(Time[0].ToString() + " - SHORT EXECUTADO! Entrada=" + precoEntradaReal + " Stop=" + stopPrecoShort + " Alvo=" + alvoPrecoShort + " Lotes=" + QuantidadeLotes);
					ResetControlesShort();
				}
				
				// Ordem cancelada ou rejeitada: libera a referência
				if (orderState == OrderState.Cancelled || orderState == OrderState.Rejected)
				{
					ordemEntradaShort = null;
				}
			}
		}
		
		/// <summary>
		/// Books daily P&amp;L from exit fills only. Fills of the two entry signals are skipped, so
		/// a trade counts once, when it is closed.
		/// </summary>
		protected override void OnExecutionUpdate(Execution execution, string executionId, double price,
			int quantity, MarketPosition marketPosition, string orderId, DateTime time)
		{
			// Captura execuções para contabilizar P&L real
			if (execution.Order != null)
			{
				string nomeOrdem = execution.Order.Name;
				
				// Não conta ordens de entrada no P&L
				if (nomeOrdem != "CompraMA3" && nomeOrdem != "VendaMA3")
				{
					double lucro = 0;
					// Exits are sorted by order name. Any exit whose name contains "Stop" or
					// "Limite" counts as a stop, and that includes the "Limite Risco" exit sent by
					// the risk gate.
					bool foiStop = nomeOrdem.Contains("Stop") || nomeOrdem.Contains("Limite");
					
					// Calcula P&L apenas para saídas
					if (execution.Order.OrderAction == OrderAction.Sell || execution.Order.OrderAction == OrderAction.SellShort)
					{
						// Saída de posição LONG
						if (precoEntradaReal > 0)
						{
							// Long exit example: entry filled at 100.00, exit at 102.00, quantity
							// 1, point value 50 gives (102 - 100) * 1 * 50 = 100. The result is in
							// account currency, the same unit as MaxPerdaDiaria and
							// MaxGanhoDiario.
							lucro = (price - precoEntradaReal) * execution.Quantity * Instrument.MasterInstrument.PointValue;
						}
					}
					else if (execution.Order.OrderAction == OrderAction.Buy || execution.Order.OrderAction == OrderAction.BuyToCover)
					{
						// Saída de posição SHORT
						if (precoEntradaReal > 0)
						{
							lucro = (precoEntradaReal - price) * execution.Quantity * Instrument.MasterInstrument.PointValue;
						}
					}
					
					// Atualiza estatísticas (só se for stop OU se tiver lucro/prejuízo)
					if (lucro != 0 || foiStop)
					{
						// A negative result is always counted as a stop, whatever the order name,
						// so a losing target-side exit also adds to stopsDiarios.
						AtualizarEstatisticasTrade(lucro, foiStop || lucro < 0);
					}
				}
			}
		}
		
		private void ResetControlesLong()
		{
			fase1Long = false;
			invalidadoLong = false;
			ordemEntradaLong = null;
		}
		
		private void ResetControlesShort()
		{
			fase1Short = false;
			invalidadoShort = false;
			ordemEntradaShort = null;
		}

		#region Properties
		
		[NinjaScriptProperty]
		[Display(Name = "Habilitar Compra (Long)", Order = 0, GroupName = "0. Direção")]
		public bool HabilitarCompra { get; set; }

		[NinjaScriptProperty]
		[Display(Name = "Habilitar Venda (Short)", Order = 1, GroupName = "0. Direção")]
		public bool HabilitarVenda { get; set; }

		[NinjaScriptProperty]
		[Display(Name = "Tipo de Média", Order = 0, GroupName = "1. Parâmetros Médias")]
		public TipoMediaMovel TipoMedia { get; set; }

		[NinjaScriptProperty]
		[Range(1, int.MaxValue), Display(Name = "Período MA Rápida", Order = 1, GroupName = "1. Parâmetros Médias")]
		public int PeriodoMaRapida { get; set; }

		[NinjaScriptProperty]
		[Range(1, int.MaxValue), Display(Name = "Período MA Média", Order = 2, GroupName = "1. Parâmetros Médias")]
		public int PeriodoMaMedia { get; set; }

		[NinjaScriptProperty]
		[Range(1, int.MaxValue), Display(Name = "Período MA Lenta", Order = 3, GroupName = "1. Parâmetros Médias")]
		public int PeriodoMaLenta { get; set; }
		
		[NinjaScriptProperty]
		[Display(Name = "Mostrar Médias no Gráfico", Order = 0, GroupName = "1.1 Visual Médias")]
		public bool MostrarMedias { get; set; }
		
		[XmlIgnore]
		[Display(Name = "Cor MA Rápida", Order = 1, GroupName = "1.1 Visual Médias")]
		public Brush CorMaRapida { get; set; }
		
		/// <summary>
		/// Brushes cannot be XML-serialized, so this string twin saves and restores the color while
		/// the Brush itself is marked XmlIgnore.
		/// </summary>
		[Browsable(false)]
		public string CorMaRapidaSerialize
		{
			get { return Serialize.BrushToString(CorMaRapida); }
			set { CorMaRapida = Serialize.StringToBrush(value); }
		}
		
		[XmlIgnore]
		[Display(Name = "Cor MA Média", Order = 2, GroupName = "1.1 Visual Médias")]
		public Brush CorMaMedia { get; set; }
		
		[Browsable(false)]
		public string CorMaMediaSerialize
		{
			get { return Serialize.BrushToString(CorMaMedia); }
			set { CorMaMedia = Serialize.StringToBrush(value); }
		}
		
		[XmlIgnore]
		[Display(Name = "Cor MA Lenta", Order = 3, GroupName = "1.1 Visual Médias")]
		public Brush CorMaLenta { get; set; }
		
		[Browsable(false)]
		public string CorMaLentaSerialize
		{
			get { return Serialize.BrushToString(CorMaLenta); }
			set { CorMaLenta = Serialize.StringToBrush(value); }
		}
		
		[NinjaScriptProperty]
		[Range(1, 10)]
		[Display(Name = "Espessura da Linha", Order = 4, GroupName = "1.1 Visual Médias")]
		public int EspessuraLinha { get; set; }

		[NinjaScriptProperty]
		[Range(1, 100)]
		[Display(Name = "Quantidade de Lotes", Order = 0, GroupName = "2. Gerenciamento de Risco")]
		public int QuantidadeLotes { get; set; }

		/// <summary>
		/// The floor of 0.1 keeps the target beyond the entry price for any bar with a positive
		/// range.
		/// </summary>
		[NinjaScriptProperty]
		[Range(0.1, double.MaxValue)]
		[Display(Name = "Multiplicador Alvo (R:R)", Order = 1, GroupName = "2. Gerenciamento de Risco")]
		public double MultiplicadorAlvo { get; set; }
		
		[NinjaScriptProperty]
		[Display(Name = "Usar Break-Even", Order = 0, GroupName = "2.1 Break-Even")]
		public bool UsarBreakEven { get; set; }
		
		[NinjaScriptProperty]
		[Range(1, 100)]
		[Display(Name = "% do Alvo para Ativar BE", Order = 1, GroupName = "2.1 Break-Even")]
		public int PercentualAtivaBreakEven { get; set; }
		
		[NinjaScriptProperty]
		[Range(0, int.MaxValue)]
		[Display(Name = "Ticks Acima da Entrada", Order = 2, GroupName = "2.1 Break-Even")]
		public int TicksBreakEven { get; set; }
		
		#endregion
		
		#region Properties - Controle Diário
		
		[NinjaScriptProperty]
		[Display(Name = "Usar Limite de Stops Diários", Order = 0, GroupName = "2.2 Limite Stops Diários")]
		public bool UsarLimiteStopsDiarios { get; set; }
		
		[NinjaScriptProperty]
		[Range(1, 100)]
		[Display(Name = "Máximo de Stops por Dia", Order = 1, GroupName = "2.2 Limite Stops Diários")]
		public int MaxStopsDiarios { get; set; }
		
		[NinjaScriptProperty]
		[Display(Name = "Usar Limite de Perda Diária ($)", Order = 0, GroupName = "2.3 Limite Perda Diária")]
		public bool UsarLimitePerdaDiaria { get; set; }
		
		[NinjaScriptProperty]
		[Range(1, double.MaxValue)]
		[Display(Name = "Perda Máxima Diária ($)", Order = 1, GroupName = "2.3 Limite Perda Diária")]
		public double MaxPerdaDiaria { get; set; }
		
		[NinjaScriptProperty]
		[Display(Name = "Usar Limite de Ganho Diário ($)", Order = 0, GroupName = "2.4 Meta de Ganho Diário")]
		public bool UsarLimiteGanhoDiario { get; set; }
		
		[NinjaScriptProperty]
		[Range(1, double.MaxValue)]
		[Display(Name = "Ganho Máximo Diário ($)", Order = 1, GroupName = "2.4 Meta de Ganho Diário")]
		public double MaxGanhoDiario { get; set; }
		
		#endregion
		
		#region Properties - Controle de Horário
		
		[NinjaScriptProperty]
		[Display(Name = "Usar Controle de Horário", Order = 0, GroupName = "3. Controle de Horário")]
		public bool UsarControleHorario { get; set; }

		[NinjaScriptProperty]
		[PropertyEditor("NinjaTrader.Gui.Tools.TimeEditorKey")]
		[Display(Name = "Horário Início", Order = 1, GroupName = "3. Controle de Horário")]
		public DateTime HorarioInicio { get; set; }

		[NinjaScriptProperty]
		[PropertyEditor("NinjaTrader.Gui.Tools.TimeEditorKey")]
		[Display(Name = "Horário Fim (Novas Entradas)", Order = 2, GroupName = "3. Controle de Horário")]
		public DateTime HorarioFim { get; set; }
		
		[NinjaScriptProperty]
		[PropertyEditor("NinjaTrader.Gui.Tools.TimeEditorKey")]
		[Display(Name = "Horário Fechamento Forçado", Order = 3, GroupName = "3. Controle de Horário")]
		public DateTime HorarioFechamento { get; set; }
		#endregion
	}
}
