/*
 * Declares a performance metric that takes all its behavior from PerformanceMetricBase, adding
 * only a parameterless constructor.
 */
#region Using declarations
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
#endregion

namespace NinjaTrader.NinjaScript.PerformanceMetrics {
    public class PerformanceMetric : PerformanceMetricBase {
        public PerformanceMetric() {
        }
    }
}
