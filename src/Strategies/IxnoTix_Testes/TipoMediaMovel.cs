#region Using declarations
using System;
#endregion

namespace NinjaTrader.NinjaScript.Strategies.IxnoTix_Testes
{
    /// <summary>
    /// MEDIAS MOVEIS
    /// TIPO DE MEDIA MOVEL
    /// Saved settings may hold these names or their positions, so append new kinds rather than
    /// reorder.
    /// </summary>
    public enum TipoMediaMovel
    {
        // Enum, usado para fazer a seleçao do tipo de Media
        SMA,
        EMA,
        WMA,
        HMA,
        TEMA
    }
}
